using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ANT_Managed_Library;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A race as the host runs it: the program's start (MenuPrincipal), the settings that the menu saved, then
/// the race scene, driven by the host's commands; the devices and Photon fresh; a back end on demand.</summary>
public abstract class RaceWorld : HostWorld
{
    [DllImport("VisualBGLibExe")] protected static extern int sim_getResistanceTrainer();

    protected RaceWorld() => Scenes.Start();

    /// <summary>The settings as the menu saves them (SettingsScript), e.g. ("strideType", 0).</summary>
    protected static void Settings(params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
    }

    /// <summary>A solo race with the given sensor type: the scene loads with the ANT+ stick in and the footpod in
    /// range, still.</summary>
    protected void FootpodRace(string scene, float speed = 0f)
    {
        Settings(("strideType", 0));
        Do("ant stick on", "ant footpod " + speed.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Load(scene);
        Do("wait 0.5");
    }

    /// <summary>Runs the loop until the condition holds (at most the given simulated seconds).</summary>
    protected static void WaitUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Engine.FrameStep && !condition(); i++) Engine.Step();
        Assert.True(condition());
    }

    protected string BackendFile(string name) => File.ReadAllText(Path.Combine(BackendDir, name + ".json"));

    protected static Niveau Niv => GameObject.Find("Parametres").GetComponent<Niveau>();
    protected static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    protected static PlayerExtras Local => Player.GetComponent<PlayerExtras>();
    protected static ANT_Mobile_Stride_HR Sensor => Player.GetComponent<ANT_Mobile_Stride_HR>();
    protected static MainMenuControl Mmc => GameObject.Find("Interface").GetComponent<MainMenuControl>();
}

/// <summary>Reads a FIT file back: checks its header, its CRCs and gives its messages (global number, fields).</summary>
public sealed class FitFile
{
    public readonly List<(ushort num, Dictionary<byte, byte[]> fields)> Messages = new List<(ushort, Dictionary<byte, byte[]>)>();

    public FitFile(byte[] file)
    {
        Assert.Equal(14, file[0]);
        Assert.Equal(".FIT", System.Text.Encoding.ASCII.GetString(file, 8, 4));
        int size = BitConverter.ToInt32(file, 4);
        Assert.Equal(file.Length, 14 + size + 2);
        Assert.Equal(Crc(file, 0, 12), BitConverter.ToUInt16(file, 12));
        Assert.Equal(Crc(file, 0, file.Length - 2), BitConverter.ToUInt16(file, file.Length - 2));
        var definitions = new Dictionary<int, (ushort num, (byte field, byte size)[] fields)>();
        for (int i = 14; i < 14 + size;)
        {
            byte head = file[i++];
            int local = head & 0x0F;
            if ((head & 0x40) != 0)
            {
                i += 2; // reserved, architecture (little-endian)
                ushort num = BitConverter.ToUInt16(file, i); i += 2;
                var fields = new (byte, byte)[file[i++]];
                for (int f = 0; f < fields.Length; f++, i += 3) fields[f] = (file[i], file[i + 1]);
                definitions[local] = (num, fields);
            }
            else
            {
                var def = definitions[local];
                var values = new Dictionary<byte, byte[]>();
                foreach (var (field, fsize) in def.fields) { values[field] = file.Skip(i).Take(fsize).ToArray(); i += fsize; }
                Messages.Add((def.num, values));
            }
        }
    }

    public IEnumerable<Dictionary<byte, byte[]>> Of(ushort num) => Messages.Where(m => m.num == num).Select(m => m.fields);

    static ushort Crc(byte[] data, int start, int end)
    {
        ushort[] table = { 0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401, 0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400 };
        ushort crc = 0;
        for (int i = start; i < end; i++)
        {
            ushort t = table[crc & 0xF]; crc = (ushort)((crc >> 4) & 0x0FFF); crc = (ushort)(crc ^ t ^ table[data[i] & 0xF]);
            t = table[crc & 0xF]; crc = (ushort)((crc >> 4) & 0x0FFF); crc = (ushort)(crc ^ t ^ table[(data[i] >> 4) & 0xF]);
        }
        return crc;
    }
}
