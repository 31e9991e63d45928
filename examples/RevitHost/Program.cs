// Example host: does Revit's part for the PELRIMEX add-in (010) on the Revit stand-in (stubs/Revit) and no more.
// It reads the .addin manifest, loads the assembly and the IExternalApplication class it names, calls OnStartup,
// raises ApplicationInitialized and prints the ribbon; with a command class name it runs that IExternalCommand
// on a new stand-in project document and prints its Result and message. OnShutdown ends the run.
// Usage: RevitHost.exe [CommandClass] [path of PELRIMEX.addin]
// The product type is the registry value TypeProduct (1 AEC, 2 MEP, 3 Full) under
// HKCU\SOFTWARE\jaldefen\jaldefen ralmetec 2015 for Revit (Mono: its own registry, ~/.mono/registry).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static readonly string DefaultManifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../../../PELRIMEX.PlugIn.Revit/bin/Debug/PELRIMEX.addin");

        public static int Main(string[] args)
        {
            string sManifest = Path.GetFullPath(args.Length > 1 ? args[1] : DefaultManifest);
            XElement objAddIn = XDocument.Load(sManifest).Descendants("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            Assembly objAssembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(sManifest), (string)objAddIn.Element("Assembly")));
            Type typApp = objAssembly.GetType((string)objAddIn.Element("FullClassName"), true);
            Console.WriteLine("Add-in: {0} ({1})", (string)objAddIn.Element("Name"), typApp.FullName);

            Application objRevit = new Application();
            UIControlledApplication objUIApp = new UIControlledApplication(objRevit);
            IExternalApplication objApp = (IExternalApplication)Activator.CreateInstance(typApp);
            Result enResult = objApp.OnStartup(objUIApp);
            Console.WriteLine("OnStartup: {0}", enResult);
            if (enResult != Result.Succeeded)
            {
                return 1;
            }
            objUIApp.ControlledApplication.RaiseApplicationInitialized();
            Console.WriteLine("ApplicationInitialized raised");
            foreach (string sTab in objUIApp.RibbonTabNames)
            {
                Console.WriteLine("Tab {0}", sTab);
                foreach (RibbonPanel objPanel in objUIApp.GetRibbonPanels(sTab))
                {
                    Console.WriteLine("  Panel {0}", objPanel.Name);
                    foreach (PushButton objButton in objPanel.GetItems().OfType<PushButton>())
                    {
                        Console.WriteLine("    {0} -> {1}", objButton.ItemText, objButton.ClassName);
                    }
                }
            }
            if (args.Length > 0)
            {
                Console.WriteLine("{0}: {1}", args[0], RunCommand(objRevit, objAssembly, args[0]));
            }
            Console.WriteLine("OnShutdown: {0}", objApp.OnShutdown(objUIApp));
            return 0;
        }

        /// <summary>
        /// As Revit on a button press: the command class is created and run with the active document.
        /// </summary>
        public static string RunCommand(Application objRevit, Assembly objAssembly, string sClass)
        {
            Type typCommand = objAssembly.GetTypes().First(t => t.FullName == sClass || t.Name == sClass);
            UIApplication objUIApplication = new UIApplication(objRevit);
            objUIApplication.ActiveUIDocument = new UIDocument(objRevit.NewProjectDocument(string.Empty));
            string sMessage = string.Empty;
            Result enResult = ((IExternalCommand)Activator.CreateInstance(typCommand)).Execute(new ExternalCommandData(objUIApplication), ref sMessage, new ElementSet());
            return enResult + (string.IsNullOrEmpty(sMessage) ? string.Empty : " (" + sMessage + ")");
        }
    }
}
