// Stand-in for Revit's API: ribbon tabs, panels and push buttons.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Imitates Revit's ribbon as plain lists of tabs, panels and items, and nothing is shown. A
    /// button's assembly and class names are stored but never loaded or run.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName) || tabs.ContainsKey(tabName))
                throw new ArgumentException($"Tab '{tabName}' is empty or already exists.", nameof(tabName));
            tabs[tabName] = new List<RibbonPanel>();
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => new List<RibbonPanel>(Tab(tabName));

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panels = Tab(tabName);
            if (string.IsNullOrEmpty(panelName) || panels.Any(p => p.Name == panelName))
                throw new ArgumentException($"Panel '{panelName}' is empty or already exists.", nameof(panelName));
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        private List<RibbonPanel> Tab(string tabName) =>
            tabName != null && tabs.TryGetValue(tabName, out var panels) ? panels
                : throw new ArgumentException($"No tab '{tabName}'.", nameof(tabName));
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            ArgumentNullException.ThrowIfNull(itemData);
            if (items.Any(i => i.Name == itemData.Name))
                throw new ArgumentException($"Item '{itemData.Name}' already exists.", nameof(itemData));
            var item = new RibbonItem(itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => new List<RibbonItem>(items);
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = (data as ButtonData)?.Text ?? data.Name;
        }

        public string Name { get; }
        public string ItemText { get; set; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text, assemblyName, className)
        {
        }
    }
}
