using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>
    /// The tests that use the registered installation run one at a time.
    /// </summary>
    [CollectionDefinition("QuickImmo", DisableParallelization = true)]
    public class QuickImmoCollection
    {
    }

    /// <summary>
    /// Registers stubs/QuickImmo/bin as an installation, as its install.sh does, in the tests' own
    /// Mono registry (test.runsettings moves HOME).
    /// </summary>
    static class QuickImmoInstallation
    {
        public const string Key2018 = @"Software\7563E5A2-7374-4D57-A27D-580178DEFD13";
        public const string Key2016 = @"Software\302705b2-73d2-4fa3-906a-9d7081e948a6";

        static string Folder()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "stubs", "QuickImmo", "bin");
        }

        public static void Register(string key)
        {
            Unregister();
            using (var regKey = Registry.CurrentUser.CreateSubKey(key))
            {
                regKey.SetValue("hkey5", Folder());
            }
        }

        public static void Unregister()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key2018, false);
            Registry.CurrentUser.DeleteSubKeyTree(Key2016, false);
        }
    }

    /// <summary>
    /// Answers the message boxes that open on this thread and records their texts; other windows
    /// are handed to onWindow once and recorded by type name.
    /// </summary>
    sealed class DialogAnswerer : IDisposable
    {
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly Timer _timer = new Timer { Interval = 100 };
        readonly HashSet<Form> _answered = new HashSet<Form>();
        public readonly List<string> Seen = new List<string>();

        public DialogAnswerer(DialogResult answer, Action<Form> onWindow = null)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !_answered.Contains(f)).ToList())
                {
                    _answered.Add(form);
                    if (MessageText.DeclaringType.IsInstanceOfType(form))
                    {
                        Seen.Add((string)MessageText.GetValue(form));
                        form.DialogResult = answer;
                    }
                    else
                    {
                        Seen.Add(form.GetType().Name);
                        onWindow?.Invoke(form);
                    }
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
