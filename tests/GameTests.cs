using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// Each test loads the example's own scenes on the stand-in and steps frames as the program does.
public class GameTests
{
    static GameTests() => Program.Register();

    /// <summary>
    /// The mouse is set before the scene exists, so the first frames already aim at it. 500,100
    /// lies right of and below the 400,300 screen centre.
    /// </summary>
    static TreeCreator StartGame(float mouseX = 500, float mouseY = 100)
    {
        Random.InitState(3);
        Input.mousePosition = new Vector3(mouseX, mouseY);
        SceneManager.LoadScene(1);
        return Object.FindObjectOfType<TreeCreator>();
    }

    static Transform[] Named(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name.Contains(name)).ToArray();

    static Mesh[] Meshes() => Object.FindObjectsOfType<MeshFilter>().Select(filter => filter.mesh).ToArray();

    /// <summary>
    /// Sign of the cross product of a→b and a→p on the x–z plane: for a (0,0,0), b (1,0,0) and p
    /// (0,0,1) it is 1, and p (0,0,-1) gives -1.
    /// </summary>
    static float Cross(Vector3 a, Vector3 b, Vector3 p) => (b.x - a.x) * (p.z - a.z) - (b.z - a.z) * (p.x - a.x);

    [Fact]
    public void TheMenuSpinsEachObjectAboutZByItsSpeedPerSecond()
    {
        SceneManager.LoadScene(0);
        MainMenuScripts menu = Object.FindObjectOfType<MainMenuScripts>();
        Program.Do("wait 1");
        for (int i = 0; i < menu.objects.Length; i++)
        {
            // One second is 60 frames, so 30, -45 and 90 degrees become 30, 315 and 90; adding 360
            // first keeps the negative speed in range.
            Assert.Equal((menu.speeds[i] + 360) % 360, menu.objects[i].eulerAngles.z, 0.1);
        }
    }

    [Fact]
    public void PlayLoadsTheGameKeepingTheSceneManagerAndQuitQuits()
    {
        SceneManager.LoadScene(0);
        Program.Do("wait 0.02");
        SceneManagerScript sceneManager = Object.FindObjectsOfType<SceneManagerScript>().Last();
        sceneManager.changeScene(1);
        Assert.Equal(1, SceneManager.activeIndex);
        Assert.NotNull(Object.FindObjectOfType<TreeCreator>());
        Assert.Null(Object.FindObjectOfType<MainMenuScripts>());
        Assert.Contains(sceneManager, Object.FindObjectsOfType<SceneManagerScript>());

        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        sceneManager.changeScene(-1);
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TheFirstTrunkIsBuiltFromTheConvexHullOfPointsScatteredAroundTheStartAndTheTip()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 0.02");
        Vector3 start = tree.treeStart.position;
        Assert.All(tree.points, p => Assert.True(p.position.y == start.y && Vector3.Distance(p.position, start) <= 20));

        // Meshes()[0] is the oldest live MeshFilter, the first trunk: its last vertex is the
        // origin and the rest are the hull corners.
        Vector3[] trunk = Meshes()[0].vertices;
        Assert.Equal(new Vector3(), trunk.Last());
        Vector3[] hull = trunk.SkipLast(1).ToArray();
        Assert.True(hull.Length >= 3);
        Assert.All(hull, corner => Assert.Contains(corner, tree.points.Select(p => p.position)));
        // Every point is tested against every hull edge, and the hull encloses them only if all
        // signs agree, within 1e-3 for points lying on an edge.
        float[] sides = tree.points.SelectMany(p => hull.Select((a, i) => Cross(a, hull[(i + 1) % hull.Length], p.position))).ToArray();
        Assert.True(sides.All(side => side >= -1e-3f) || sides.All(side => side <= 1e-3f));
    }

    [Fact]
    public void TheTipFollowsTheMouseBelowTheStopAndStaysForAMouseAboveIt()
    {
        TreeCreator tree = StartGame(600, 100);
        Program.Do("wait 1");
        Vector3 before = tree.treeEnd.position;
        Mesh shown = Meshes().Last();
        Program.Do("wait 0.02");
        Assert.True(shown.destroyed);
        Vector3 start = tree.treeStart.position, tip = tree.treeEnd.position;
        Vector3 mouse = Camera.main.ScreenToWorldPoint(new Vector3(600, 100, 303));
        // One frame moves the tip 0.5/60 of the way to the mouse's world point, so from 60 units
        // away it moves 0.5.
        Assert.Equal(0, Vector3.Distance(tip, Vector3.Lerp(before, mouse, 0.5f / 60)), 0.001);
        Assert.Equal(before, Meshes().Last().vertices.Last());

        Transform collision = tree.collision.transform;
        Assert.Equal((start.x + tip.x) / 2, collision.position.x, 0.001);
        Assert.Equal((start.y + tip.y) / 2, collision.position.y, 0.001);
        Assert.Equal(Vector3.Distance(start, tip), collision.GetChild(0).localScale.z, 0.001);

        // Screen y 599 is near the top edge, well above the start, and 30 frames leave the tip
        // where it was.
        Program.Do("mouse 600 599");
        Program.Do("wait 0.5");
        Assert.Equal(tip, tree.treeEnd.position);
    }

    [Fact]
    public void AClickRecordsTheStopMovesTheStartToTheTipAndBuildsATrunkATenthOfASecondLater()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 1");
        Vector3 start = tree.treeStart.position;
        int meshes = Meshes().Length;
        Program.Do("click");
        Program.Do("wait 0.02");
        Assert.Equal(new[] { start, start }, tree.treepoints);
        Assert.Equal(tree.treeEnd.position, tree.treeStart.position);
        Program.Do("wait 0.05");
        // 0.05 s is 3 frames and 0.07 s is 4 more: there is no trunk after 3 frames, and there are
        // two new meshes after 7 frames, about 0.117 s.
        Assert.Equal(meshes, Meshes().Length);
        Program.Do("wait 0.07");
        Assert.Equal(meshes + 2, Meshes().Length);
    }

    [Fact]
    public void TheScoreShowsTheLowestDepthAndDoesNotFallBackWhenTheTipRises()
    {
        TreeCreator tree = StartGame(400, 0);
        Program.Do("wait 2");
        // The score is the negated floor of the lowest y: a tip at -37.4 floors to -38 and shows
        // 38.
        float lowest = tree.treeEnd.position.y;
        Assert.Equal("Score \n" + -Mathf.FloorToInt(lowest), tree.ScoreText.text);

        Program.Do("mouse 400 430");
        Program.Do("wait 0.5");
        Assert.True(tree.treeEnd.position.y > lowest);
        Assert.Equal("Score \n" + -Mathf.FloorToInt(lowest), tree.ScoreText.text);
    }

    [Fact]
    public void TheCameraSinksAndLittersTwentyBadobjectsOnlyWhereNoEarlierLitterLies()
    {
        StartGame();
        ManagerScript manager = Object.FindObjectOfType<ManagerScript>();
        Transform cam = Camera.main.transform;
        for (int frame = 0; frame < 60 && Named("Badobject").Length == 0; frame++)
        {
            PlayerLoop.Step(1 / 60f);
        }
        float y = cam.position.y;
        // A CeilToInt of -1 puts y in (-2, -1]. Then y - |y| - 300 is 2y - 300, which is -303 for
        // y = -1.5.
        Assert.Equal(-1, Mathf.CeilToInt(y));
        Assert.Equal(20, manager.batches[0].childCount);
        Assert.All(Named("Badobject"), bad => Assert.True(Vector3.Distance(bad.position, new Vector3(0, y - Math.Abs(y) - 300)) <= 200.01f));

        Program.Do("wait 4");
        // Sinking 160 in four seconds means 40 units a second with no new batch yet; 1.1 s more
        // fills the second batch.
        Assert.Equal(y - 160, cam.position.y, 0.01);
        Assert.Equal(20, Named("Badobject").Length);
        Program.Do("wait 1.1");
        Assert.Equal(20, manager.batches[1].childCount);
    }

    [Fact]
    public void AHitCostsALifeAndBacksUpToAnEarlierStopOnlyOnceInTwoSeconds()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 1");
        Program.Do("click");
        Program.Do("wait 1");
        Program.Do("touch Badobject");
        Vector3 stop = tree.treeStart.position;
        // The new start is a recorded stop other than the newest, lives drop from 5 to 4, and the
        // camera sits 40 above the stop.
        Assert.Contains(stop, tree.treepoints.SkipLast(1));
        Assert.Equal("Remaining Lives: 4", tree.Livestext.text);
        Assert.Equal(stop.y + 40, Camera.main.transform.position.y);
        Program.Do("wait 0.12");
        Assert.True(Vector3.Distance(stop, tree.treeEnd.position) < 1);

        Program.Do("touch Badobject");
        // The second hit comes within two seconds of the first, so it costs nothing.
        Assert.Equal(4, tree.lives);
    }

    [Fact]
    public void AGoodobjectHealsUpToFiveLivesAndIsDestroyed()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 0.1");
        Program.Do("touch Badobject");
        int goodobjects = Named("Goodobject").Length;
        // Each touch finds the oldest live Goodobject. The first heals 4 lives to 5, the second
        // finds 5 already full, and both Goodobjects are destroyed.
        Program.Do("touch Goodobject");
        Assert.Equal("Remaining Lives: 5", tree.Livestext.text);
        Program.Do("touch Goodobject");
        Assert.Equal(5, tree.lives);
        Assert.Equal(goodobjects - 2, Named("Goodobject").Length);
    }

    [Fact]
    public void TheLastLifeStopsTheTreeAndPansTheCameraUpOverIt()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 1");
        for (int i = 0; i < 4; i++)
        {
            Program.Do("touch Badobject");
            // Hits 2.1 s apart each land after the two-second pause, so the fifth takes the last
            // life.
            Program.Do("wait 2.1");
        }
        Program.Do("touch Badobject");
        Assert.Equal("NO LIVES", tree.Livestext.text);
        Vector3 tip = tree.treeEnd.position;
        int score = int.Parse(tree.ScoreText.text.Split('\n')[1]);
        Program.Do("wait 1.05");
        Assert.Equal(tip, tree.treeEnd.position);
        // With a score of 38, the camera must be between y -63 and -62 after 1.05 s.
        Assert.InRange(Camera.main.transform.position.y, -score - 25, -score - 24);

        Program.Do("wait 20");
        Assert.True(Camera.main.transform.position.y > 400 && Camera.main.fieldOfView >= 89);
        Assert.All(Object.FindObjectOfType<ManagerScript>().treevis.transform.Cast<Transform>(), part => Assert.False(part.gameObject.GetComponent<Rigidbody>().isKinematic));
    }

    [Fact]
    public void AnyOtherContactOnlyPrintsTheObjectsName()
    {
        TreeCreator tree = StartGame();
        Program.Do("wait 0.1");
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Program.Do("touch Branch");
        Program.Do("touch Nothing");
        Console.SetOut(console);
        // print writes Branch to standard output, as Do writes its own message. Neither touch
        // changes lives or removes a branch.
        Assert.Equal("Branch\nnothing named Nothing to touch\n", output.ToString());
        Assert.Equal("Remaining Lives: 5", tree.Livestext.text);
        Assert.Equal(3, Named("Branch").Length);
    }
}
