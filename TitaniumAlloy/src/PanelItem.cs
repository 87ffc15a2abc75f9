/*
 * Holds the read-only details of one panel alongside the display name and index kept by ListItem.
 */
using System;

namespace TitaniumAlloy
{
    /// <summary>
    /// A list item that represents a panel
    /// </summary>
    internal class PanelItem : ListItem
    {
        private string panelName;
        private Guid guid;
        private string dataSource;
        private string layout;

        /// <summary>
        /// locName goes to the base as the shown name, while name is kept separately as PanelName.
        /// TAAppsEditForm stores a file path in it.
        /// </summary>
        public PanelItem(string name, string locName, int index, Guid guid, string dataSource, string layout)
            : base(locName, index)
        {
            panelName = name;
            this.guid = guid;
            this.dataSource = dataSource;
            this.layout = layout;
        }

        public string PanelName
        {
            get { return panelName; }
        }

        public Guid Guid
        {
            get { return guid; }
        }

        public string DataSource
        {
            get { return dataSource; }
        }

        public string Layout
        {
            get { return layout; }
        }
    }
}
