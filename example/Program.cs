// Plays the host's part for the game on the Unity stand-in: builds the two scenes in code, steps the frame loop
// and reads the player's mouse, clicks, contacts and menu buttons as lines on standard input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Builders are registered before the first LoadScene, which runs builder 0 at once. No Start or
/// Update runs until the first wait line steps frames. The loop ends at the end of input, or after
/// the command that made Application.quitting fire.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Makes float.Parse in Do and the F2 numbers in Status use a dot as the decimal mark on
        // any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        Application.quitting += () => quit = true;
        Register();
        SceneManager.LoadScene(0);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
    }

    public static void Register()
    {
        SceneManager.builders[0] = MainMenu;
        SceneManager.builders[1] = Game;
    }

    static void MainMenu()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        MainMenuScripts menu = new GameObject("Main Menu").AddComponent<MainMenuScripts>();
        // Each transform is paired by index with a speed. The menu test shows object i turning
        // about z by speeds[i] degrees a second, so -45 ends its first second at 315.
        menu.objects = new[] { "Leaf", "Seed", "Root" }.Select(name => new GameObject(name).transform).ToArray();
        menu.speeds = new[] { 30f, -45f, 90f };
        new GameObject("Scene Manager").AddComponent<SceneManagerScript>();
    }

    static void Game()
    {
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        // With no rotation, a screen point given z 303 maps to z 0, the plane of Tree Start and
        // the Goodobjects.
        cam.transform.position = new Vector3(0, 0, -303);

        ManagerScript manager = new GameObject("Manager").AddComponent<ManagerScript>();
        manager.cam = cam;
        // The prefab's Collider is copied into every clone, named Badobject(Clone), which is how
        // touch and Status find the clones by name.
        manager.badObject = Prefab("Badobject");
        manager.badObject.AddComponent<Collider>();
        manager.batches = Enumerable.Range(1, 3).Select(i => new GameObject("Batch " + i).transform).ToArray();
        manager.treevis = new GameObject("Tree Visual");
        for (int i = 0; i < 3; i++)
        {
            GameObject part = Child(manager.treevis.transform, "Branch");
            part.AddComponent<Rigidbody>().isKinematic = true;
            part.AddComponent<Collider>();
        }

        TreeCreator tree = new GameObject("Tree").AddComponent<TreeCreator>();
        tree.cam = cam;
        tree.Livestext = Text("Lives", "Remaining Lives: 5");
        tree.ScoreText = Text("Score", "Score \n0");
        tree.treeStart = new GameObject("Tree Start").transform;
        tree.points = Enumerable.Range(0, 6).Select(i => Child(tree.treeStart, "Point").transform).ToArray();
        tree.treeEnd = new GameObject("Tree End").transform;
        tree.collision = new GameObject("Collision");
        // The trigger holds the only ColliderScripts, so touch in Do delivers every contact to it.
        GameObject trigger = Child(tree.collision.transform, "Tree Trigger");
        trigger.AddComponent<Collider>();
        trigger.AddComponent<ColliderScripts>();
        tree.meshprefab = Prefab("Tree Mesh");
        tree.meshprefab.AddComponent<MeshFilter>();
        tree.fakeTreePoints = new();
        tree.usedpoints = new();
        tree.prevPoints = new();
        tree.size = 0.5f;
        tree.drawIt = true;

        // Depths 400, 800 and 1200 give three Goodobjects at y -400, -800 and -1200.
        for (int depth = 400; depth <= 1200; depth += 400)
        {
            new GameObject("Goodobject").AddComponent<Collider>().transform.position = new Vector3(0, -depth);
        }
    }

    // A prefab is an asset: it stays out of the scene, and only its clones join it.
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Object.Destroy(prefab);
        return prefab;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    static TMP_Text Text(string name, string text)
    {
        TMP_Text label = new GameObject(name).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    public static void Do(string line)
    {
        // Runs of spaces count as one. An empty line has no first word and matches no case, and
        // neither does an unknown command. A missing or malformed number throws out of Do.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "click":
                // Step clears the flag at the end of the next frame, so GetMouseButtonDown reports
                // the click only during that frame's Update.
                Input.buttonPressed = true;
                break;
            case "wait":
                // Seconds become whole 60 Hz frames: wait 0.02 is 1.2, rounded to 1 frame; wait
                // 1.05 is 63 frames.
                for (int frames = (int)Math.Round(float.Parse(words[1]) * 60); frames > 0; frames--)
                {
                    PlayerLoop.Step(1 / 60f);
                }
                Console.WriteLine(Status());
                break;
            case "touch":
                // Takes the first live collider in creation order whose object name contains the
                // word, so touch Badobject hits the oldest remaining clone.
                Collider other = Object.FindObjectsOfType<Collider>().FirstOrDefault(c => c.gameObject.name.Contains(words[1]));
                if (other == null)
                {
                    Console.WriteLine("nothing named " + words[1] + " to touch");
                    break;
                }
                Object.FindObjectOfType<ColliderScripts>().gameObject.SendMessage("OnTriggerEnter", other);
                break;
            case "scene":
                Object.FindObjectOfType<SceneManagerScript>().changeScene(int.Parse(words[1]));
                break;
        }
    }

    static string Status()
    {
        Camera cam = Camera.main;
        string status = $"scene {SceneManager.activeIndex} time {Time.time:F2} camera y {cam.transform.position.y:F2} fov {cam.fieldOfView:F2}";
        TreeCreator tree = Object.FindObjectOfType<TreeCreator>();
        if (tree != null)
        {
            // The destroyed prefab is out of the scene list, so only live clones are counted.
            int badobjects = Object.FindObjectsOfType<Collider>().Count(c => c.gameObject.name.Contains("Badobject"));
            // The score's newline becomes a space so each status stays on one output line.
            status += $" tip {tree.treeEnd.position} stops {tree.treepoints.Count} | {tree.Livestext.text} | {tree.ScoreText.text.Replace('\n', ' ')} | badobjects {badobjects}";
        }
        return status;
    }
}
