/*
 * Static, process-wide registry that groups processors and components by the simple name of the
 * assembly that defines their runtime type, with one Registrants for each assembly. Each public
 * method enters the same critical section, finds or creates the assembly's entry, and passes the
 * call on to it. As a result, components and processors only find each other when they come from
 * the same assembly. Exceptions are written to the Crestron error log and turned into a null or 0
 * result instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Reflection;
using System.Text.RegularExpressions;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;

namespace ZENLETIX.SimplSharp.Library.Components.Registration
{
    public class Registrar
    {
        /// <summary>
        /// Guards the Assemblies dictionary and every Registrants in it; each public member enters
        /// it before touching either.
        /// </summary>
        private static CCriticalSection reglock = null;
        /// <summary>
        /// Keyed by assembly simple name. Entries are created on demand and no member here removes
        /// them.
        /// </summary>
        private static Dictionary<string, Registrants> Assemblies = null;

        static Registrar()
        {
            reglock = new CCriticalSection();
            Assemblies = new Dictionary<string, Registrants>();
        }

        public static void Register(IProcessor processor)
        {
            try
            {
                reglock.Enter();

                // A null processor yields the empty key, so an entry for that key is still created
                // even though nothing is registered in it.
                string assemblyKey = GetAssemblyKey(processor);

                if (!Assemblies.ContainsKey(assemblyKey)) Assemblies.Add(assemblyKey, new Registrants());
                if (processor != null) Assemblies[assemblyKey].Register(processor);
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.Register", e);
            }
            finally
            {
                reglock.Leave();
            }
        }

        public static void UnRegister(IProcessor processor)
        {
            try
            {
                reglock.Enter();

                string assemblyKey = GetAssemblyKey(processor);
                // A no-op for an unknown assembly or a null processor.
                if (Assemblies.ContainsKey(assemblyKey) && processor != null) Assemblies[assemblyKey].UnRegister(processor);
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.UnRegister", e);
            }
            finally
            {
                reglock.Leave();
            }
        }

        public static void Register(IComponent component)
        {
            try
            {
                reglock.Enter();

                // A null component creates the empty-key entry in the same way as a null processor
                // does.
                string assemblyKey = GetAssemblyKey(component);

                if (!Assemblies.ContainsKey(assemblyKey)) Assemblies.Add(assemblyKey, new Registrants());
                if (component != null)
                {
                    Assemblies[assemblyKey].Register(component);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.Register", e);
            }
            finally
            {
                reglock.Leave();
            }
        }

        public static void UnRegister(IComponent component)
        {
            try
            {
                reglock.Enter();

                string assemblyKey = GetAssemblyKey(component);

                // A no-op for an unknown assembly or a null component.
                if (Assemblies.ContainsKey(assemblyKey) && component != null) Assemblies[assemblyKey].UnRegister(component);
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.UnRegister", e);
            }
            finally
            {
                reglock.Leave();
            }
        }

        public static List<IComponent> GetMyComponents(IProcessor processor)
        {
            try
            {
                reglock.Enter();

                string assemblyKey = GetAssemblyKey(processor);

                // Returns null for an assembly that has never registered anything, but an empty
                // list for a known assembly where the processor owns no components; callers must
                // handle both.
                if (Assemblies.ContainsKey(assemblyKey)) return Assemblies[assemblyKey].GetMyComponents(processor);

                return null;
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.GetMyComponents", e);

                return null;
            }
            finally
            {
                reglock.Leave();
            }
        }

        public static IProcessor GetMyProcessor(IComponent component)
        {
            try
            {
                reglock.Enter();

                string assemblyKey = GetAssemblyKey(component);

                // Returns null when the assembly is unknown, or when no processor there has the
                // component's CommandProcessorId.
                if (Assemblies.ContainsKey(assemblyKey)) return Assemblies[assemblyKey].GetMyProcessor(component);

                return null;
            }
            catch (Exception e)
            {
                ErrorLog.Exception("Registrar.GetMyProcessor", e);

                return null;
            }
            finally
            {
                reglock.Leave();
            }
        }

        /// <summary>
        /// Ids are counted separately for each assembly, so two assemblies can issue the same id.
        /// The entry is created if it is missing, which lets an id be requested before anything is
        /// registered.
        /// </summary>
        public static ushort GetNextComponentId(object requester)
        {
            try
            {
                reglock.Enter();

                string assemblyKey = GetAssemblyKey(requester);

                if (!Assemblies.ContainsKey(assemblyKey)) Assemblies.Add(assemblyKey, new Registrants());

                return Assemblies[assemblyKey].GetNextComponentId();
            }
            catch (Exception)
            {
                // 0 signals failure; a fresh counter hands out 1 first.
                return 0;
            }
            finally
            {
                reglock.Leave();
            }
        }

        /// <summary>
        /// For a full name such as "MyLib, Version=..., Culture=neutral", the named group takes the
        /// text before the first comma, giving "MyLib".
        /// </summary>
        private static string GetAssemblyKey(object item)
        {
            try
            {
                if (item != null)
                {
                    // The match starts at the first character, because the group can only consume
                    // non-comma characters.
                    Match regAssembly = Regex.Match(item.GetType().GetCType().Assembly.FullName, @"(?<assembly>[^,]+)(?:.+)");

                    if (regAssembly.Success) return regAssembly.Groups["assembly"].Value;
                }
            }
            catch { }

            // A null item, a failed match or any exception all give String.Empty, which is then
            // used as an ordinary assembly key.
            return String.Empty;
        }
    }
}
