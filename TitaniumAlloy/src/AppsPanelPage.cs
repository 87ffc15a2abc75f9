/*
 * Panel page that only carries a file path, given at construction and readable or replaceable
 * through FilePath.
 */
using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    class AppsPanelPage : BasePanelPage
    {
        string filepath;

        public AppsPanelPage(string filepath)
        {
            this.filepath = filepath;
        }

        public string FilePath
        {
            get { return filepath; }
            set { filepath = value; }
        }
    }
}
