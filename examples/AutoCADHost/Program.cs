// Example host: does AutoCAD's part for the OblaDex add-in (022) on the AutoCAD stand-in (stubs/AutoCAD) and no more.
// It starts the user-service and OblaDex web-service stand-ins on loopback (App.config), signs a user in, loads the
// add-in like AutoCAD (its public IExtensionApplication and CommandMethod methods, found by reflection), calls
// Initialize, raises the document events, runs the command named on its command line and calls Terminate.
// Usage: AutoCADHost.exe [Command] [path of OblaDex.Plugin.AutoCAD.dll]
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using Microsoft.Win32;
using OblaDex.Core.Model;
using OblaDex.Core.Services;
using OblaDex.Core.XmlDAO;
using OblaDexWCF;
using PELRIMEX.Common.Interface.Services;
using UserService;

namespace AutoCADHost
{
    public static class Program
    {
        /// <summary>
        /// Written to the registry for the add-in and used as the name of the add-in's local data
        /// folder that is read back after the run.
        /// </summary>
        public const string CONST_S_PRODUCT = "AutoCAD 2015";
        /// <summary>
        /// Four levels up from the host's output folder, into the add-in project's Debug output.
        /// </summary>
        public static readonly string DefaultAddIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../../../OblaDex.Plugin.AutoCAD/bin/Debug/OblaDex.Plugin.AutoCAD.dll");

        public static int Main(string[] args)
        {
            // With no first argument the session runs without an extra command step.
            string sCommand = args.Length > 0 ? args[0] : null;
            OblaDexService.DataFolder = Path.Combine(Path.GetTempPath(), "AutoCADHost-OblaDex");
            // Earlier runs' data is removed, so the listing at the end shows only this run's
            // sessions.
            if (Directory.Exists(OblaDexService.DataFolder)) Directory.Delete(OblaDexService.DataFolder, true);
            using (UserServiceHost.Start(new UserService.UserService(), ConfigurationManager.AppSettings["NETServiceAddress"]))
            using (OblaDexServiceStub objWeb = new OblaDexServiceStub(new Uri(ConfigurationManager.AppSettings["OblaDexWebServiceBaseUrl"]).Port))
            {
                objWeb.Start();
                NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Ann", Email = "ann@example.com", Password = "secret1" });
                NETClientController.Login("ann@example.com", "secret1", false);
                Console.WriteLine("Signed in on the user-service stand-in as ann@example.com");
                // The optional second argument replaces the default add-in path.
                IExtensionApplication objApp = Load(args.Length > 1 ? args[1] : DefaultAddIn);
                Run(objApp, sCommand, Path.Combine(OblaDexService.DataFolder, "plan.dwg"));
                // Reads back what the add-in saved and prints each session's periods to the
                // millisecond.
                foreach (ISoftware objClient in new JsonDAOAutoCADClient(Path.Combine(OblaDexService.DataFolder, CONST_S_PRODUCT)).LoadClients())
                {
                    Console.WriteLine("Saved locally for {0}:", objClient.VersionName);
                    foreach (IActivitySession objSession in objClient.ActivitiesSessions.Values)
                    {
                        foreach (IPeriod objPeriod in objSession.Periods)
                        {
                            Console.WriteLine("  {0}: {1:HH:mm:ss.fff} - {2:HH:mm:ss.fff}", objSession.Name, objPeriod.StartDate, objPeriod.EndDate);
                        }
                    }
                }
            }
            // Stays 0 even when steps fail, since Step catches and prints their exceptions.
            return 0;
        }

        /// <summary>
        /// As AutoCAD without ExtensionApplication/CommandClass attributes: the exported types are searched for the
        /// IExtensionApplication and for static CommandMethod methods, which go into the command table.
        /// </summary>
        public static IExtensionApplication Load(string sAddInPath)
        {
            // LoadFrom lets the add-in's own dependencies resolve from its folder.
            Assembly objAddIn = Assembly.LoadFrom(sAddInPath);
            Type[] arrTypes = objAddIn.GetExportedTypes();
            // Only public static methods of exported types are searched, so an instance
            // CommandMethod is never registered.
            foreach (MethodInfo objMethod in arrTypes.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                foreach (CommandMethodAttribute objAttr in objMethod.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                {
                    // The assembly name is the group, and the global name doubles as the local
                    // name. CreateDelegate throws ArgumentException when a method does not match
                    // CommandCallback.
                    Autodesk.AutoCAD.Internal.Utils.AddCommand(objAddIn.GetName().Name, objAttr.GlobalName, objAttr.GlobalName, CommandFlags.Modal, (CommandCallback)Delegate.CreateDelegate(typeof(CommandCallback), objMethod));
                    Console.WriteLine("Command registered: {0} ({1}.{2})", objAttr.GlobalName, objMethod.DeclaringType.Name, objMethod.Name);
                }
            }
            // First throws when no concrete IExtensionApplication is exported; with several, the
            // first one found is used.
            Type typApp = arrTypes.First(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            Console.WriteLine("Extension application: {0}", typApp.FullName);
            // Needs a public parameterless constructor.
            return (IExtensionApplication)Activator.CreateInstance(typApp);
        }

        /// <summary>
        /// A session: Initialize, a new drawing, the ribbon, a drawing opened, QSAVE, SAVEAS, the command, close, Terminate.
        /// </summary>
        public static void Run(IExtensionApplication objApp, string sCommand, string sDrawing)
        {
            // The add-in reads the product name where AutoCAD keeps it.
            using (RegistryKey objKey = Registry.LocalMachine.CreateSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey))
            {
                // CreateSubKey creates the key when it is missing; writing under HKLM needs the
                // rights to do so.
                objKey.SetValue("ProductName", CONST_S_PRODUCT);
            }
            DocumentCollection objDocs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // Initialize runs before any document exists, so handlers it attaches see the
            // DocumentCreated of the next drawing.
            Step("Initialize", objApp.Initialize);
            Step("New drawing", () => objDocs.Add("acad.dwt"));
            Step("Ribbon created", () => RibbonServices.CreateRibbonPaletteSet());
            foreach (RibbonTab objTab in ComponentManager.Ribbon.Tabs)
            {
                foreach (RibbonPanel objPanel in objTab.Panels)
                {
                    // Only buttons inside row panels are listed, each with the command parameter
                    // it sends.
                    Console.WriteLine("  Ribbon {0} / {1}: {2}", objTab.Title, objPanel.Source.Title, string.Join(", ", objPanel.Source.Items.OfType<RibbonRowPanel>().SelectMany(r => r.Items).OfType<RibbonButton>().Select(b => b.Text + " -> " + b.CommandParameter)));
                }
            }
            // Main deleted the data folder, so it is recreated before the drawing is opened.
            Directory.CreateDirectory(Path.GetDirectoryName(sDrawing));
            Document objDoc = null;
            Step("Open " + sDrawing, () => objDoc = objDocs.Open(sDrawing));
            // The trailing space ends the command as Enter would.
            Step("QSAVE", () => objDoc.SendStringToExecute("QSAVE ", true, false, true));
            Step("SAVEAS", () => objDoc.SendStringToExecute("SAVEAS ", true, false, true));
            if (sCommand != null)
            {
                Step(sCommand, () => objDoc.SendStringToExecute(sCommand + " ", true, false, true));
            }
            Step("Close " + objDoc.Name, objDoc.CloseAndDiscard);
            // Terminate comes last, after the drawing has been closed.
            Step("Terminate", objApp.Terminate);
        }

        /// <summary>
        /// Runs one step and prints the period it leaves running, the paused state and what the add-in logged.
        /// </summary>
        private static void Step(string sName, Action evStep)
        {
            // Records the log's length so that only the lines written during this step are
            // printed.
            long lLogStart = LogLength();
            try
            {
                evStep();
                Console.WriteLine("{0}: done", sName);
            }
            catch (System.Exception exc)
            {
                // A failing step is reported and the session goes on to the next one.
                Console.WriteLine("{0}: failed: {1}: {2}", sName, exc.GetType().Name, exc.Message);
            }
            if (OblaDexService.Initialized)
            {
                // Shown only once the add-in has initialized the service.
                Console.WriteLine("  current period {0:hh\\:mm\\:ss\\.fff}, paused {1}", OblaDexService.GetActivityPeriodDuration(), OblaDexService.IsClientPaused());
            }
            if (ServiceLogger.Logger != null)
            {
                using (StreamReader objReader = new StreamReader(ServiceLogger.Logger.GetLogFile()))
                {
                    // Min keeps the start inside a log that shrank during the step; then at most
                    // six non-blank new lines are printed.
                    objReader.BaseStream.Position = Math.Min(lLogStart, objReader.BaseStream.Length);
                    foreach (string sLine in objReader.ReadToEnd().Split('\n').Where(l => l.Trim().Length > 0).Take(6))
                    {
                        Console.WriteLine("  log: {0}", sLine.TrimEnd());
                    }
                }
            }
        }

        private static long LogLength()
        {
            // 0 when no logger exists yet, so a step that creates the logger shows its log from
            // the start.
            if (ServiceLogger.Logger == null) return 0;
            using (Stream objLog = ServiceLogger.Logger.GetLogFile())
            {
                return objLog.Length;
            }
        }
    }
}
