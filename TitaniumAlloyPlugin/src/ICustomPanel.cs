/*
 * Contract every panel exposes: identity, lifecycle, a resolution check, optional add and edit
 * forms, and Save; BasePanel implements all of it with defaults.
 */
using System.Windows.Forms;

namespace TitaniumAlloyPlugin
{
    public interface ICustomPanel
    {
        string Name
        {
            get;
        }

        string FriendlyName
        {
            get;
        }

        void Initialize();
        void Dispose();
        bool IsResolutionSupported(int width, int height);
        bool HasAddForm();
        bool HasEditForm();
        Form GetAddForm();
        Form GetEditForm();
        void Save(bool enabled);
    }
}
