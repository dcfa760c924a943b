/*
 * Adds push buttons to the Revit ribbon, creating the tab and panel when they are missing, and
 * binds each button to the given external command type in its assembly.
 */
using Autodesk.Revit.UI;
using System.Windows.Media;

namespace Tallenex.Revit.Core.Services
{
    public class RevitMenuBuilder
    {
        UIControlledApplication application;
        public RevitMenuBuilder(UIControlledApplication application)
        {
            this.application = application;
        }

        public void AddButton(string tabName, string panelName, string buttonName, Type externalcommand, ImageSource image = null)
        {
            try
            {
                // Revit throws when the tab already exists, and that exception is swallowed so
                // repeated calls reuse the tab.
                application.CreateRibbonTab(tabName);
            }
            catch (Exception)
            {

            }
            // The suffix changes both the internal name and the label, so "Export" becomes "Export
            // Debug".
            buttonName += " Debug";
            // An existing panel with this name is reused before a new one is created.
            var panel = application.GetRibbonPanels(tabName).FirstOrDefault(x => x.Name == panelName);
            if (panel == null)
                panel = application.CreateRibbonPanel(tabName, panelName);
            var button = new PushButtonData(buttonName,
                                            buttonName,
                                            externalcommand.Assembly.Location,
                                            externalcommand.FullName);
            // The same image is used for the small and large icons, and a null image leaves the
            // button without one.
            button.Image = image;
            button.LargeImage = image;
            panel.AddItem(button);
        }
    }
}
