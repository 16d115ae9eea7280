using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using ANT_Managed_Library;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine for each test: no objects, the clock at zero, empty settings in a folder of its own.</summary>
public abstract class World : IDisposable
{
    protected World()
    {
        string data = Path.Combine(Path.GetTempPath(), "fitness-race-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Engine.Reset();
        PlayerPrefs.Reload();
        typeof(Preferences).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, null);
    }

    public virtual void Dispose() => Engine.Reset();
}

/// <summary>The program as the host runs it, driven by the host's commands: the devices and Photon fresh, the log
/// kept, a back end on demand.</summary>
public abstract class HostWorld : World
{
    protected readonly List<string> Log = new List<string>();
    protected string BackendDir;
    protected Backend.Server server;

    [DllImport("VisualBGLibExe")] static extern void sim_reset();

    protected HostWorld()
    {
        Environment.SetEnvironmentVariable(UnityEngine.Networking.UnityWebRequest.BackendVariable, null);
        Fresh();
        Debug.Sink = Log.Add;
    }

    public override void Dispose()
    {
        base.Dispose();
        Debug.Sink = Console.WriteLine;
        Fresh();
        server?.Dispose();
        Environment.SetEnvironmentVariable(UnityEngine.Networking.UnityWebRequest.BackendVariable, null);
    }

    protected static void Fresh()
    {
        PhotonSimulation.Reset();
        AntSimulation.Reset();
        sim_reset();
        typeof(RetainedUserPicksScript).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.QuitRequested = false;
        Application.OpenedUrls.Clear();
    }

    /// <summary>No exception, error line or refused command.</summary>
    protected void NoErrors()
    {
        Assert.Empty(Engine.Exceptions);
        Assert.DoesNotContain(Log, l => l.StartsWith("Error:") || l.StartsWith("! ") || l.Contains("Exception"));
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            string answer = Commands.Run(line);
            if (answer != null) Log.Add(answer);
        }
    }

    /// <summary>A scene opened as the game opens it (the host's commands reach a race only from the menu).</summary>
    protected static void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Engine.Step();
    }

    protected void StartBackend()
    {
        BackendDir = Path.Combine(Path.GetTempPath(), "fitness-race-tests", "backend-" + Guid.NewGuid().ToString("N"));
        server = Backend.Server.Start(0, BackendDir);
        Environment.SetEnvironmentVariable(UnityEngine.Networking.UnityWebRequest.BackendVariable, "http://127.0.0.1:" + server.Port);
    }

    /// <summary>An account made on the back end as another program (the web site, a race) would.</summary>
    protected void Post(string host, string path, string json)
    {
        using var http = new HttpClient();
        var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + server.Port + path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        request.Headers.Host = host;
        http.Send(request).EnsureSuccessStatusCode();
    }

    protected void Client(string mail, string pass) => Post("tordalor.example", "/api/clients", "{\"mail\":\"" + mail + "\",\"pass\":\"" + pass + "\",\"firstname\":\"Ann\",\"name\":\"Smith\"}");

    protected static T Get<T>(string name) => Commands.Find(name).GetComponent<T>();
    protected static string PrefsFile => File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerprefs.txt"));
    protected static string TextOf(string name) => Get<InputField>(name)?.text ?? Get<Text>(name).text;
    protected static bool Shown(string panel) => Get<Animator>(panel).GetBool("Visible");
}
