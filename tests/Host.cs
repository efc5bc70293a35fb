using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GCraoLib.Configuration;
using ITCrowdGame;
using ITCrowdGame.Games;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's own window as a person would: the steps run one by one on timers, so they
/// also run inside a game's blocking frame loop; the last step closes the window.
/// </summary>
static class Host
{
    public static ITCrowdStartForm NewForm()
    {
        File.Delete(UserSettings.FileName);
        // The pointer is kept off the games: a mouse over a game steers it.
        Cursor.Position = new System.Drawing.Point(0, 0);
        return new ITCrowdStartForm();
    }

    public static void Run(ITCrowdStartForm form, params Action[] steps)
    {
        Exception error = null;
        Queue<Action> queue = new Queue<Action>(steps);
        queue.Enqueue(delegate { form.Close(); });
        Action next = null;
        next = delegate
        {
            Timer timer = new Timer { Interval = 150 };
            timer.Tick += delegate
            {
                timer.Dispose();
                if (queue.Count == 0) return;
                Action step = queue.Dequeue();
                next();
                try { step(); }
                catch (Exception e) { error = error ?? e; queue.Clear(); queue.Enqueue(delegate { form.Close(); }); }
            };
            timer.Start();
        };
        next();
        form.Show();
        DateTime deadline = DateTime.Now.AddSeconds(60);
        while (!form.IsDisposed && DateTime.Now < deadline)
            Application.DoEvents();
        if (error != null) throw new Exception("step failed", error);
    }

    public static MenuItem Item(ITCrowdStartForm form, string text)
    {
        foreach (MenuItem item in form.Menu.MenuItems[0].MenuItems)
            if (item.Text == text) return item;
        throw new ArgumentException(text);
    }

    /// <summary>
    /// A step that starts a game from Menu > Games; it blocks in the game's frame loop while
    /// the next steps run.
    /// </summary>
    public static Action Start(ITCrowdStartForm form, string game)
    {
        return delegate
        {
            foreach (MenuItem item in Item(form, "&Games").MenuItems)
                if (item.Text == game) item.PerformClick();
        };
    }

    public static GameBase Game(ITCrowdStartForm form)
    {
        return form.Controls.Count > 0 ? (GameBase)form.Controls[0] : null;
    }

    public static object Field(object target, string name)
    {
        return FieldInfo(target, name).GetValue(target);
    }

    public static void SetField(object target, string name, object value)
    {
        FieldInfo(target, name).SetValue(target, value);
    }

    private static FieldInfo FieldInfo(object target, string name)
    {
        for (Type type = target.GetType(); ; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (field != null) return field;
        }
    }

    /// <summary>
    /// Calls a protected input handler, as the window system would.
    /// </summary>
    public static void Raise(Control control, string handler, EventArgs e)
    {
        control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }
}
