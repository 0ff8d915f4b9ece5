// Stands in for the .NET Framework's installutil.exe. Mono's installutil and Mono's Installer base
// class run none of an installer's own installers, give it no Context and install again for /u.
// This does what the framework's installutil and Installer do: for each [RunInstaller(true)]
// installer in the program, with the context parameter assemblypath = the program's full path,
// Install then Commit (Rollback if Install fails), or with /u Uninstall; each step raises the
// installer's events around it and runs its installers (in reverse order to undo).
// Usage: mono installutil.exe [/u] program.exe
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    static class Program
    {
        static int Main(string[] args)
        {
            bool uninstall = args[0] == "/u" || args[0] == "/uninstall";
            string path = Path.GetFullPath(args[args.Length - 1]);
            var context = new InstallContext();
            context.Parameters["assemblypath"] = path;
            try
            {
                foreach (Type type in Assembly.LoadFrom(path).GetTypes())
                {
                    var attribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (!typeof(Installer).IsAssignableFrom(type) || attribute == null || !attribute.RunInstaller)
                    {
                        continue;
                    }
                    var installer = (Installer)Activator.CreateInstance(type);
                    var state = new Hashtable();
                    if (uninstall)
                    {
                        Run(installer, "Uninstall", state, context);
                        continue;
                    }
                    try
                    {
                        Run(installer, "Install", state, context);
                    }
                    catch (Exception)
                    {
                        Run(installer, "Rollback", state, context);
                        throw;
                    }
                    Run(installer, "Commit", state, context);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
            Console.WriteLine((uninstall ? "Uninstalled " : "Installed ") + path);
            return 0;
        }

        private static void Run(Installer installer, string step, IDictionary state, InstallContext context)
        {
            installer.Context = context;
            string[] events = step == "Commit" ? new[] { "OnCommitting", "OnCommitted" } : new[] { "OnBefore" + step, "OnAfter" + step };
            Invoke(installer, events[0], state);
            Invoke(installer, step, state);
            var installers = installer.Installers.Cast<Installer>();
            foreach (Installer child in step == "Uninstall" || step == "Rollback" ? installers.Reverse() : installers)
            {
                Run(child, step, state, context);
            }
            Invoke(installer, events[1], state);
        }

        private static void Invoke(Installer installer, string method, IDictionary state)
        {
            try
            {
                typeof(Installer).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
