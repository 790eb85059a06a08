extern alias bri;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Control1 = bri::briledor.UserControl1;

/// <summary>The browser's part for briledor's batch-add control, as examples/lotAdd does it: the
/// control hosted in a window with the values a page hands over, the files chosen in its file
/// dialog, then its upload button. Starts an Xvfb display when the tests have none.</summary>
public static class BatchControl
{
    /// <summary>Called before any test: Windows Forms reads DISPLAY once, at its first use.</summary>
    public static void EnsureDisplay()
    {
        if (Environment.GetEnvironmentVariable("DISPLAY") != null) return;
        // a free display, written by Xvfb once it is ready; stopped when this process ends
        var x = Process.Start(new ProcessStartInfo("bash", "-c 'Xvfb -displayfd 1 -nolisten tcp & x=$!; while kill -0 "
            + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x'") { UseShellExecute = false, RedirectStandardOutput = true });
        Environment.SetEnvironmentVariable("DISPLAY", ":" + x.StandardOutput.ReadLine().Trim());
    }

    /// <summary>Adds files (name, content pairs) through lotAdd.aspx's values (Hidden1..7) on b's page.</summary>
    public static string[] FromLotAdd(Browser b, params string[] files)
    {
        var h = b.Fields().ToDictionary(f => f.Key, f => f.Value);
        return Add(Enumerable.Range(1, 7).Select(i => h["Hidden" + i]).ToArray(), files);
    }

    /// <summary>Adds files with the seven values of the control's Cstc; returns the state the
    /// control lists for each file ("OK " + file number, or the error).</summary>
    public static string[] Add(string[] values, params string[] files)
    {
        string dir = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        string[] paths = new string[files.Length / 2];
        for (int i = 0; i < paths.Length; i++)
            File.WriteAllText(paths[i] = Path.Combine(dir, files[2 * i]), files[2 * i + 1], new UTF8Encoding(false));
        string[] states = null;
        Exception error = null;
        var ui = new Thread(() =>
        {
          try
          {
            var form = new Form();
            var control = new Control1();
            form.Controls.Add(control);
            var user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += delegate { Answer(form, paths); };
            form.Shown += delegate
            {
                control.Cstc(values[0], values[1], values[2], values[3], values[4], values[5], values[6]);
                user.Start();
                ((Button)control.Controls["button1"]).PerformClick();
                ((Button)control.Controls["button2"]).PerformClick();
                user.Stop();
                states = ((ListView)control.Controls["listView1"]).Items.Cast<ListViewItem>().Select(item => item.SubItems[3].Text).ToArray();
                form.Close();
            };
            Application.Run(form);
          }
          catch (Exception e) { error = e; }
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        ui.Join();
        if (error != null) throw new Exception("the control's window failed", error);
        return states;
    }

    /// <summary>Answers the dialog over the window (Mono's Windows Forms): the file dialog with the
    /// files, a message box with OK.</summary>
    static void Answer(Form main, string[] paths)
    {
        foreach (Form open in Application.OpenForms)
        {
            if (open == main) continue;
            var owner = open.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            if (owner != null && owner.GetValue(open) is FileDialog dialog)
                typeof(FileDialog).GetField("fileNames", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, paths);
            open.DialogResult = DialogResult.OK;
            return;
        }
    }
}
