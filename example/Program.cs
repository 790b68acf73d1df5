// The hosts' part, for a run on this machine: what InstallUtil does with MelreRa.dll (install,
// uninstall), what regasm does with it (register, unregister), and what Outlook does with the
// add-in (load it over a mailbox folder of .eml files and pass on the user's actions, typed one a
// line on standard input).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MelreRa.Example
{
    /// <summary>
    /// Main dispatches on its first argument. install runs InstallerCustomActions' Install and
    /// Commit with one shared state dictionary and saves it beside the assembly with
    /// BinaryFormatter, and uninstall reads that dictionary back. register and unregister find
    /// AddinModule's static method by attribute through reflection. outlook connects an AddinModule
    /// to an Outlook.Application built over the mailbox. A background thread then queues lines from
    /// standard input, and a WinForms timer on the UI thread hands each line to Command, which
    /// prints the results on standard output.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main prints this to standard error with exit code 2 when it cannot dispatch; Command
        /// prints it to standard output for an unknown verb and reads on.
        /// </summary>
        const string Usage = @"usage: MelreRa.Example.exe install /LicenseKey=KEY [/LicenseKeyGui=KEY]
       MelreRa.Example.exe uninstall
       MelreRa.Example.exe register | unregister
       MelreRa.Example.exe outlook MAILBOX [/Version=16] [/Owner=ADDRESS]
Outlook commands: select N [N...] | open N | click ID-OR-TAG | menu | backstage | list | folders | enter | escape | quit";

        static readonly string AssemblyPath = typeof(InstallerCustomActions).Assembly.Location;
        /// <summary>
        /// Replaces only the extension, so an assembly at bin\A.dll keeps its state in
        /// bin\A.InstallState.
        /// </summary>
        static readonly string StateFile = Path.ChangeExtension(AssemblyPath, ".InstallState");

        /// <summary>
        /// The WinForms controls and message loop in RunOutlook need a single-threaded apartment on
        /// this thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Exit codes are 0 for success, 1 for any exception (printed as "Failed: " and its
            // message) and 2 for usage.
            try
            {
                // With no arguments FirstOrDefault gives null, which matches no case and falls
                // through to the usage text.
                switch (args.FirstOrDefault())
                {
                    case "install":
                        var state = new Hashtable();
                        var installer = Installer(args);
                        installer.Install(state);
                        installer.Commit(state);
                        // Each install overwrites the state file; uninstall needs it, so a missing
                        // file makes uninstall fail with exit code 1.
                        using (var file = File.Create(StateFile)) new BinaryFormatter().Serialize(file, state);
                        Console.WriteLine("Installed.");
                        return 0;
                    case "uninstall":
                        using (var file = File.OpenRead(StateFile)) Installer(args).Uninstall((IDictionary)new BinaryFormatter().Deserialize(file));
                        // The state file is deleted only after Uninstall has returned without
                        // throwing.
                        File.Delete(StateFile);
                        Console.WriteLine("Uninstalled.");
                        return 0;
                    case "register":
                    case "unregister":
                        // regasm calls the type's method marked [ComRegisterFunction] or [ComUnregisterFunction].
                        var attribute = args[0] == "register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
                        // Single throws unless exactly one public static method carries the
                        // attribute; it is called with the module type as its one argument.
                        typeof(AddinModule).GetMethods(BindingFlags.Public | BindingFlags.Static).Single(m => m.IsDefined(attribute)).Invoke(null, new object[] { typeof(AddinModule) });
                        Console.WriteLine(args[0] == "register" ? "Registered." : "Unregistered.");
                        return 0;
                    case "outlook":
                        // Without a mailbox argument this breaks out to the usage text.
                        if (args.Length > 1) return RunOutlook(args[1], Options(args));
                        break;
                }
                Console.Error.WriteLine(Usage);
                return 2;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Failed: " + e.Message);
                return 1;
            }
        }

        // "/Key=Value" arguments, as Windows Installer passes them to InstallUtil.
        static InstallContext Options(string[] args)
        {
            // InstallContext.Parameters is a StringDictionary, so keys match without case and a
            // missing key reads as null.
            var context = new InstallContext();
            // Splitting at the first '=' only means "/LicenseKey=A=B" gives LicenseKey the value
            // "A=B", and "/Flag" gives Flag the value "". A repeated key keeps its last value.
            foreach (var pair in args.Where(a => a.StartsWith("/")).Select(a => a.Substring(1).Split(new[] { '=' }, 2)))
            {
                context.Parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
            }
            // Set after the loop, so it overrides any /assemblypath argument.
            context.Parameters["assemblypath"] = AssemblyPath;
            return context;
        }

        static InstallerCustomActions Installer(string[] args)
        {
            return new InstallerCustomActions { Context = Options(args) };
        }

        static int RunOutlook(string mailbox, InstallContext options)
        {
            var outlook = new Outlook.Application(mailbox, (options.Parameters["Version"] ?? "16") + ".0.0.0", options.Parameters["Owner"] ?? "user@example.com");
            var module = new AddinModule();
            // Connect must run before LoadRibbon: it sets the module's host and CurrentInstance,
            // attaches Outlook events and raises the start-up events.
            module.Connect(outlook);
            module.LoadRibbon("Microsoft.Outlook.Explorer");
            Folders(outlook);

            // A timer on the UI thread passes on one line at a time: the next one once the last has
            // finished or waits for an answer in a modal dialog.
            var lines = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
                // End of input becomes "quit", so the message loop ends. The thread is a
                // background thread so that a blocked ReadLine cannot keep the process alive.
                lines.Enqueue("quit");
            }) { IsBackground = true }.Start();
            var invoker = new Control();
            // Creating the control gives it a window handle, which BeginInvoke needs before it can
            // post to this thread.
            invoker.CreateControl();
            // Counts commands that have started but not finished. It exceeds 1 when a command runs
            // inside the message loop of another command's modal dialog.
            int running = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                string next;
                // For example, "open 1" shows a modal dialog, so running is 1 and Dialog() is not
                // null. The next line, "enter", then runs inside that dialog's loop (running 2),
                // answers it, and both counts unwind to 0.
                if ((running > 0 && Dialog() == null) || !lines.TryDequeue(out next)) return;
                running++;
                // The command runs as a posted message after this tick has returned, not inside
                // the tick handler.
                invoker.BeginInvoke((Action)(() =>
                {
                    Command(outlook, module, next.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    running--;
                }));
            };
            timer.Start();
            // Runs without a main form until "quit" calls Application.Exit.
            System.Windows.Forms.Application.Run();
            module.Dispose();
            return 0;
        }

        static void Command(Outlook._Application outlook, AddinModule module, string[] words)
        {
            // A blank or all-space line has no words and is skipped without an echo.
            if (words.Length == 0) return;
            Console.WriteLine("> " + string.Join(" ", words));
            var inbox = outlook.Session.Inbox.Items;
            try
            {
                switch (words[0])
                {
                    case "select":
                        // Numbers are 1-based as Folders prints them, so "select 2 3" selects
                        // inbox indexes 1 and 2. A bad number throws and is printed as Failed.
                        outlook.ActiveExplorer().Select(words.Skip(1).Select(n => inbox[int.Parse(n) - 1]).ToArray());
                        break;
                    case "open":
                        inbox[int.Parse(words[1]) - 1].Display();
                        Console.WriteLine(module.LoadRibbon("Microsoft.Outlook.Mail.Read"));
                        break;
                    case "click":
                        module.Click(words[1]);
                        break;
                    case "menu":
                        outlook.ShowItemContextMenu();
                        // Lists the controls of both command-bar and ribbon context menus, since
                        // the command that opened the menu does not say which kind it raised.
                        List(module.Parts<ADXComponent>().Where(c => c is ADXContextMenu || c is ADXRibbonContextMenu).SelectMany(m => m.Controls.OfType<ADXComponent>()));
                        break;
                    case "backstage":
                        module.ShowBackstage();
                        // Matching by type name prefix picks every backstage component: views,
                        // tabs, groups, check boxes and labels.
                        List(module.Parts<ADXComponent>().Where(c => c.GetType().Name.StartsWith("ADXBackstage")));
                        break;
                    case "list":
                        List(module.Parts<ADXComponent>());
                        break;
                    case "folders":
                        Folders(outlook);
                        break;
                    case "enter":
                    case "escape":
                        // Prefers a modal dialog that still waits for an answer and otherwise
                        // takes the last open form, such as a modeless CongratulationsDialog.
                        var form = Dialog() ?? System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault();
                        if (form == null) throw new InvalidOperationException("No dialog is open.");
                        Console.WriteLine("[" + form.Text + "] " + string.Join(" | ", form.Controls.Cast<Control>().Select(c => c.Text).Where(t => t != "")));
                        var button = words[0] == "enter" ? form.AcceptButton : form.CancelButton;
                        // On ConfirmationDialog, enter clicks Yes and escape clicks No; those
                        // buttons' DialogResult closes the modal form. A form with neither button
                        // is closed directly.
                        if (button != null) button.PerformClick(); else form.Close();
                        break;
                    case "quit":
                        System.Windows.Forms.Application.Exit();
                        break;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures go to standard output, in order with the echoed command, and the loop
                // goes on.
                Console.WriteLine("Failed: " + e.Message);
            }
        }

        // The modal dialog that waits for an answer, if any.
        static Form Dialog()
        {
            // A form whose DialogResult is already set is closing, so it no longer counts as
            // waiting. Taking the last form picks the innermost of nested dialogs.
            return System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
        }

        static void List(System.Collections.Generic.IEnumerable<ADXComponent> controls)
        {
            foreach (var c in controls)
            {
                var text = c.GetType().Name + " " + c.Key + " \"" + c.Caption + "\"";
                // In the stub, GetEnabled raises the button's PropertyChanging the first time
                // after each Invalidate, so listing can run the add-in's handler.
                if (c is ADXRibbonButton ribbonButton) text += " enabled=" + ribbonButton.GetEnabled();
                // An ADXCommandBarButton also passes this test and so shows enabled, visible and
                // state.
                if (c is ADXCommandBarControl control) text += " enabled=" + control.Enabled + " visible=" + control.Visible;
                if (c is ADXCommandBar bar) text += " name=\"" + bar.CommandBarName + "\" visible=" + bar.Visible;
                if (c is ADXCommandBarButton button) text += " state=" + button.State;
                if (c is ADXBackstageCheckBox checkBox) text += " pressed=" + checkBox.Pressed;
                Console.WriteLine("  " + text);
            }
        }

        static void Folders(Outlook._Application outlook)
        {
            foreach (var folder in new[] { outlook.Session.Inbox, outlook.Session.SentItems, outlook.Session.DeletedItems })
            {
                Console.WriteLine(folder.Name + ":");
                for (int i = 0; i < folder.Items.Count; i++)
                {
                    var item = folder.Items[i];
                    // The 1-based numbers printed here are what select and open expect, but those
                    // two commands index the Inbox only.
                    Console.WriteLine("  " + (i + 1) + ". [" + item.Class + "] " + item.Subject + (item is Outlook.MailItem mail && mail.To != null ? " (to " + mail.To + ")" : ""));
                }
            }
        }
    }
}
