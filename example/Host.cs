using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part for one scene: typed commands reach the scene as touches, taps and button clicks, the stand-in
/// player loop runs on, and the screen is printed.
/// </summary>
public abstract class Host
{
    public const float Settle = 1.0f;

    public bool Quit { get; protected set; }

    /// <summary>Runs one command line and prints the result; returns false once the game has quit.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return !Quit;
        try
        {
            if (!Command(words)) Console.WriteLine("Unknown command: " + line.Trim());
        }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
        {
            Console.WriteLine("Bad command: " + line.Trim() + " (" + ex.Message + ")");
        }
        if (PlayerLoop.quitRequested) Stop();
        return !Quit;
    }

    protected virtual bool Command(string[] words)
    {
        switch (words[0])
        {
            case "click":
                Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                Run(Settle);
                if (!Quit) Print();
                return true;
            case "wait":
                Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                Print();
                return true;
            case "show":
                Print();
                return true;
            case "quit":
                Stop();
                return true;
        }
        return false;
    }

    protected void Run(float seconds)
    {
        PlayerLoop.Run(seconds);
        if (PlayerLoop.quitRequested) Stop();
    }

    /// <summary>The engine writes PlayerPrefs when the application quits.</summary>
    protected void Stop()
    {
        if (Quit) return;
        PlayerPrefs.Save();
        Console.WriteLine("Game closed.");
        Quit = true;
    }

    /// <summary>
    /// What a UI button's OnClick does: calls that public method of the scene's component. The argument is a number,
    /// a text, or the name of a scene object.
    /// </summary>
    void Click(string target, string argument)
    {
        string[] parts = target.Split('.');
        Component component = PlayerLoop.Objects.SelectMany(go => go.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == parts[0]);
        if (component == null) throw new ArgumentException("no " + parts[0] + " in the scene");
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Count(p => !p.IsOptional) <= (argument == null ? 0 : 1));
        if (method == null) throw new ArgumentException("no public " + target + " for that argument");
        object[] args = method.GetParameters().Select((p, i) => i == 0 && argument != null ? Convert(argument, p.ParameterType) : p.DefaultValue).ToArray();
        if (!Quit && !PlayerLoop.quitRequested) Invoke(() => method.Invoke(component, args));
    }

    static object Convert(string argument, Type type)
    {
        if (type == typeof(string)) return argument;
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            GameObject go = PlayerLoop.Objects.FirstOrDefault(o => o.name == argument);
            if (go == null) throw new ArgumentException("no scene object named " + argument);
            return type == typeof(GameObject) ? (object)go : go.transform;
        }
        return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A call from the host into the game, logged like an exception in an engine callback.</summary>
    protected static void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            Exception inner = ex is TargetInvocationException ? ex.InnerException : ex;
            Console.WriteLine(inner.GetType().Name + ": " + inner.Message);
        }
    }

    public abstract void Print();
}
