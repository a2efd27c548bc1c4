using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes as a player would. Each test starts clean: its own PlayerPrefs
/// file, a fixed seed, and the menu loaded anew, so Menu's statics are read back from it.
/// </summary>
public abstract class Play : IDisposable
{
    static Play()
    {
        Scenes.Register();
    }

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
    }

    /// <summary>Starts the menu on progress saved as an earlier run would have.</summary>
    protected static void Start(params (string key, int value)[] saved)
    {
        foreach (var (key, value) in saved)
        {
            PlayerPrefs.SetInt(key, value);
        }
        Program.Start();
    }

    protected static string Run(params string[] lines)
    {
        return string.Concat(lines.Select(Program.Run));
    }

    /// <summary>An object by name, shown or not, then by child names: "sp_chick0/btn_open".</summary>
    protected static GameObject Find(string path)
    {
        var names = path.Split('/');
        var found = Host.roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).First(t => t.gameObject.name == names[0]);
        return names.Skip(1).Aggregate(found, (t, name) => t.Find(name)).gameObject;
    }

    protected static string TextOf(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    protected static bool Shown(string path)
    {
        return Find(path).activeInHierarchy;
    }

    protected static GameObject[] Children(string layer, string tag = null)
    {
        var t = Find(layer).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).Where(g => tag == null || g.tag == tag).ToArray();
    }

    /// <summary>Runs frames until done, for at most that many seconds.</summary>
    protected static bool Until(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Time.fixedDeltaTime && !done(); i++)
        {
            Host.Frame();
        }
        return done();
    }

    /// <summary>Plays on until done, taking the relive offer when a box reaches the hero.</summary>
    protected static bool Reviving(Func<bool> done)
    {
        return Until(() =>
        {
            if (Shown("ui_relive"))
            {
                Run("click btn_continue");
            }
            return done();
        }, 30);
    }

    /// <summary>Puts a prefab into a layer of the round, as the scripts do.</summary>
    protected static GameObject Spawn(string prefab, string layer, float x, float y)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), new Vector3(x, y, 0), Quaternion.identity);
        go.transform.SetParent(Find(layer).transform, false);
        return go;
    }

    /// <summary>Plays the round until a box reaches the hero.</summary>
    protected static void Die()
    {
        Assert.True(Until(() => Shown("ui_relive") || Shown("ui_end"), 120));
    }
}
