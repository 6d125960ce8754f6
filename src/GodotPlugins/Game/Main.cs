/*
 * Godot calls this native entry point to start the game's .NET side. It sends the Godot assembly's
 * DllImport lookups through the engine library handle, then fills the native and managed callback
 * tables, then registers this assembly's scripts. It returns true on success; on any exception it
 * writes the exception to stderr and returns false.
 */
using System;
using System.Runtime.InteropServices;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;

namespace GodotPlugins.Game
{
    internal static class Main
    {
        [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
        private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks,
            IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
        {
            try
            {
                // The resolver must be in place before the first P/Invoke into Godot, because that
                // is when the library gets resolved.
                DllImportResolver resolver = new GodotDllImportResolver(godotDllHandle).OnResolveDllImport;
                System.Runtime.InteropServices.NativeLibrary.SetDllImportResolver(typeof(GodotObject).Assembly, resolver);

                NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);

                ManagedCallbacks.Create(outManagedCallbacks);

                ScriptManagerBridge.LookupScriptsInAssembly(typeof(Main).Assembly);

                return godot_bool.True;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false.ToGodotBool();
            }
        }
    }
}
