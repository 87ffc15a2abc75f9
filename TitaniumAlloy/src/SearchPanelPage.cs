/*
 * Holds the display text, search URL and image for one search page; the constructor points both
 * the click action and the soft-key action at TitaniumAlloy.exe and labels the soft key with
 * Resources.Search.
 */
using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    class SearchPanelPage : BasePanelPage
    {
        private string displayText;
        private string searchURL;
        private string searchImage;

        public SearchPanelPage(string displayText, string searchURL, string searchImage)
		{
			this.displayText = displayText;
			this.searchURL = searchURL;
            this.searchImage = searchImage;

            string codeBase = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location);

			// The path is built from the running assembly's directory, so it follows the install
			// location.
			this.clickAction = System.IO.Path.Combine(codeBase, "TitaniumAlloy.exe");
            this.softKeyText = Resources.Search;
            this.softKeyAction  = this.clickAction;
		}

		public string DisplayText
		{
			get {return displayText;}
			set {displayText = value;}
		}
		
		public string SearchURL
		{
			get {return searchURL;}
			set {this.searchURL = value;}
        }

        public string SearchImage
        {
            get { return this.searchImage; }
            set { searchImage = value; }
        }
    }
}
