/*
 * Grows a player-steered tree downward. findOutside scatters the start's points randomly within 20
 * units, wraps them in a convex hull by gift wrapping, and createPoly turns the hull plus the end
 * point into a fan mesh. Each frame Update then eases treeEnd toward the cursor, rebuilds the
 * trailing cone with createEnd and stretches the collider between start and end. A click makes the
 * end the new start, and the hull is rebuilt a tenth of a second later. getHit and getHeal change
 * lives, backing the tree up to an earlier stop or handing over to ManagerScript.endgame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class TreeCreator : MonoBehaviour
{
    /// <summary>
    /// Capped at 5 by getHeal; reaching 0 in getHit ends the game.
    /// </summary>
    public int lives = 5;

    //Text that tells you how many lives you have left
    public TMP_Text Livestext;
    //The High to low "score" as you go down the map
    public TMP_Text ScoreText;
    /// <summary>
    /// Absolute value of the floored lowest depth. For example, lowestpoint -123.4 floors to -124
    /// and shows 124.
    /// </summary>
    private int score;
    //Main camera
    public Camera cam;


    //This is the number that gets recorded into score text. It is the lowest number the points ever reach
    private float lowestpoint;

    //The treescript that updates rest of the tree
    public static TreeCreator instance;

    //Collsion prefab
    public GameObject collision;
    //Tree visual prefab
    public GameObject meshprefab;

    /////////////////////////////////
    //This shows where it can go
    public Transform[] trianglepoints;

    /////////////////////////////////
    //PARSED VALUES TO DO MATHS WITH
    public Transform treeStart;
    public Transform fakeTree;
    public List<Transform> fakeTreePoints;
    public Transform treeEnd;
    /// <summary>
    /// Rebuilt by each findOutside call as the hull walk proceeds.
    /// </summary>
    public List<Transform> usedpoints;
    public GameObject EndPoint;

    //Points through the path of the tree
    public List<Vector3> treepoints = new List<Vector3>();

    /// <summary>
    /// Refilled by createPoly with the positions of the latest hull.
    /// </summary>
    public List<Vector3> prevPoints;
    /// <summary>
    /// Object whose mesh createEnd replaces every frame while the end moves.
    /// </summary>
    GameObject endMesh;
    /// <summary>
    /// Hull vertices plus a last slot for treeEnd. createPoly fills it, and createEnd rewrites that
    /// last slot each frame.
    /// </summary>
    Vector3[] allVectors;

    /// <summary>
    /// Set by createPoly; from then on Update tracks the cursor.
    /// </summary>
    public bool endmoving;
    /// <summary>
    /// Lerp factor per second. At 60 fps the end closes about 0.8% of the gap to the cursor each
    /// frame.
    /// </summary>
    private float moveSpeed = 0.5f;

    /// <summary>
    /// Candidate hull points, repositioned by findOutside and re-read from treeStart's children at
    /// each stop.
    /// </summary>
    public Transform[] points;
    [Range(0.05f, 1.5f)]
    public float size;
    public bool drawIt;
    /// <summary>
    /// Current hull points. It is null between a stop and the next findOutside, which OnDrawGizmos
    /// checks.
    /// </summary>
    HashSet<Transform> result;

    //Creates the TREE
    void createPoly()
    {
        // One slot per hull point, with the final slot holding treeEnd.
        Vector3[] vertices = new Vector3[result.Count + 1];

        vertices[vertices.Count() - 1] = treeEnd.position;
        int ind = 0;
        prevPoints.Clear();
        foreach (Transform tr in result)
        {
            vertices[ind] = tr.position;
            prevPoints.Add(tr.position);
            ind++;
        }

        Mesh mesh = new Mesh();
        mesh.name = "Procedural";

        GameObject newpart = Instantiate(meshprefab, new Vector3(0, 0, 0), treeStart.rotation);
        mesh.vertices = vertices;
        int[] triangles = new int[(vertices.Count() + 1) * 3];
        int multi = 0;
        // Fans from vertex 0. Because multi grows by 2 each pass, entry i fills slots 3i to 3i+2
        // with (i, i+1, 0). For example, 5 vertices give (0,1,0), (1,2,0) and (2,3,0), and
        // unfilled slots stay 0, forming zero-area triangles.
        for (int i = 0; i < vertices.Count(); i++)
        {
            if (i + 2 >= vertices.Count())
            {
                break;
            }

            triangles[i + multi] = i;
            triangles[i + 1 + multi] = i + 1;
            triangles[i + 2 + multi] = 0;
            multi += 2;
        }

        // Reversing the index list flips every triangle's winding.
        mesh.triangles = triangles.Reverse().ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();

        newpart.GetComponent<MeshFilter>().mesh = mesh;

        allVectors = vertices;

        // A second mesh object for the moving end; createEnd fills it and endmoving hands control
        // to Update.
        endMesh = Instantiate(meshprefab, new Vector3(0, 0, 0), treeStart.rotation);
        endmoving = true;
    }
    //Line that follows cursor.
    void createEnd()
    {
        Mesh mesh = new Mesh();
        mesh.name = "Procedural";

        mesh.vertices = allVectors;
        // Only the last vertex follows treeEnd; the others keep the hull from createPoly.
        allVectors[allVectors.Count() - 1] = treeEnd.position;
        int[] triangles = new int[allVectors.Count() * 3];
        int multi = 0;

        // Joins each hull edge to the end vertex: entry i gives (i, i+1, last), and the first i
        // with i+2 at or past count closes the loop with (i, 0, last). For example, 5 vertices
        // give (0,1,4), (1,2,4), (2,3,4) and (3,0,4), forming a cone.
        for (int i = 0; i < allVectors.Count(); i++)
        {
            if (i + 2 < allVectors.Count())
            {
                triangles[i + multi] = i;
                triangles[i + 1 + multi] = i + 1;
                triangles[i + 2 + multi] = allVectors.Count() - 1;
            }
            else
            {
                triangles[i + multi] = i;
                triangles[i + 1 + multi] = 0;
                triangles[i + 2 + multi] = allVectors.Count() - 1;
                break;
            }

            multi += 2;
        }

        mesh.triangles = triangles.Reverse().ToArray();
        mesh.normals = new Vector3[mesh.vertices.Count()];

        mesh.RecalculateNormals();
        mesh.RecalculateTangents();

        // A new mesh is built every frame, so the previous one is destroyed before the swap.
        Destroy(endMesh.GetComponent<MeshFilter>().mesh);
        endMesh.GetComponent<MeshFilter>().mesh = mesh;
    }

    //Records the current start and places a new stop in the tree.
    void createStop()
    {
        // Records the stop so getHit can later back up to it.
        treepoints.Add(treeStart.position);
        StartCoroutine(StopPoint());
    }
    //Finds points that touch outside of shape.
    void findOutside()
    {
        // Scatters every point within 20 units of the start in the x-z plane, keeping the start's
        // height.
        for (int i = 0; i < points.Length; i++)
        {
            Vector3 dir = UnityEngine.Random.insideUnitCircle * 20;
            points[i].position = new Vector3(dir.x + treeStart.position.x, treeStart.position.y, dir.y + treeStart.position.z);

        }

        // Gift wrapping starts from the point with the smallest x, which lies on the hull.
        int leftmost = 0;

        result = new HashSet<Transform>();
        usedpoints = new List<Transform>();
        for (int i = 1; i < points.Length; i++)
        {
            if (points[leftmost].position.x > points[i].position.x)
            {
                leftmost = i;
            }

        }

        result.Add(points[leftmost]);
        usedpoints.Add(points[leftmost]);
        prevPoints.Clear();
        List<Transform> collinear = new List<Transform>();
        usedpoints = new List<Transform>();
        Transform p = points[leftmost];

        while (true)
        {
            // q starts as points[0] and is replaced by any point that turns further from p, so
            // after the scan it is the next hull point.
            Transform q = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i] == p)
                    continue;



                // Cross product of p→q and p→points[i] using x and z. A positive value means
                // points[i] is counterclockwise of p→q, and zero means the three points are
                // collinear.
                var val = (p.position.z - points[i].position.z) * (p.position.x - q.position.x)
                    - (p.position.z - q.position.z) * (p.position.x - points[i].position.x);

                if (val > 0)
                {
                    q = points[i];
                    collinear = new List<Transform>();
                }
                else if (val == 0)
                {
                    // The Vector3 positions convert to Vector2 by dropping z, and every point
                    // shares one y, so this compares x offsets. The farther point becomes q and
                    // the nearer joins collinear.
                    if (Vector2.Distance(p.position, q.position) < Vector2.Distance(p.position, points[i].position))
                    {
                        collinear.Add(q);
                        q = points[i];
                    }
                    else
                    {
                        collinear.Add(points[i]);
                    }
                }
            }

            // Collinear points between p and q are kept on the hull too.
            foreach (var tr in collinear)
            {
                result.Add(tr);
                usedpoints.Add(tr);
            }
            // The walk ends on returning to the leftmost point, and only then is the mesh built.
            if (q == points[leftmost])
            {
                createPoly();
                break;
            }

            result.Add(q);
            usedpoints.Add(q);


            p = q;
        }
    }

    /// <summary>
    /// Seeds the first stop and builds the first hull, which also starts end tracking through
    /// createPoly.
    /// </summary>
    void Start()
    {
        instance = this;
        prevPoints.Add(treeStart.position);
        treepoints.Add(treeStart.position);
        findOutside();
    }

    void Update()
    {

        //Allows tree to be updated once a frame.
        //Code to update the length and rotation of the collider on the end of tree
        if (endmoving) {
            Vector3 mp = Input.mousePosition;
            // With ScreenToWorldPoint, z is the distance in front of the camera, so the cursor
            // maps to a point 303 units ahead.
            mp.z = 303;
            Vector3 pos = Camera.main.ScreenToWorldPoint(mp);




            // The end only moves, and clicks only count, while the cursor is below the start, so
            // the tree grows downward.
            if (pos.y < treeStart.position.y)
            {
                treeEnd.position = Vector3.Lerp(treeEnd.position, new Vector3(pos.x, pos.y, 0), moveSpeed * Time.deltaTime);
                createEnd();

                // Aims the collider along start→end, centres it at their midpoint and stretches
                // its child to their distance. For example, start (0,0) and end (10,-20) put it at
                // (5,-10) with a length of about 22.4.
                Vector3 dir = treeEnd.position - treeStart.position;
                Quaternion rot = Quaternion.LookRotation(dir.normalized);
                collision.transform.rotation = rot;

                float dist = Vector3.Distance(treeStart.position, treeEnd.position);

                float X = treeEnd.position.x + (treeStart.position.x - treeEnd.position.x) / 2;
                float Y = treeEnd.position.y + (treeStart.position.y - treeEnd.position.y) / 2;
                collision.transform.position = new Vector3(X, Y, collision.transform.position.z);

                collision.transform.GetChild(0).localScale = new Vector3(20, 20, dist);
                if (Input.GetMouseButtonDown(0))
                {
                    createStop();
                    //If clicked create a place in the tree.
                }
            }

            //Update the lowest point variable when lower then lowest point
            if (treeEnd.position.y < lowestpoint)
            {
                // lowestpoint starts at 0, so the score changes only once the end goes below y 0,
                // and it never falls back.
                lowestpoint = treeEnd.position.y;
                score = Math.Abs(Mathf.FloorToInt(lowestpoint));

                //Change the score text to score + the score variable
                ScoreText.text = "Score \n" + score.ToString();
            }
        }

    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(5f);
    }
    //This coroutine makes sure we get a good meshtoupdate
    IEnumerator StopPoint()
    {

        // The old end becomes the new start, and points is re-read from treeStart's children, so
        // points needs at least childCount slots.
        treeStart.position = treeEnd.position;
        for (int i = 0; i < treeStart.childCount; i++)
        {
            points[i] = treeStart.GetChild(i);
        }

        // findOutside runs after a 0.1 s wait. Until then result stays null and OnDrawGizmos draws
        // no hull.
        result = null;
        yield return new WaitForSeconds(0.1f);

        findOutside();
    }

    //Backup point that is used when player gets hit
    IEnumerator StopPoint(Vector3 pos)
    {
        print("backing up");
        // Works like the click stop, but starts from an earlier recorded stop and moves treeEnd
        // there only after the new hull is built.
        treeStart.position = pos;
        for (int i = 0; i < treeStart.childCount; i++)
        {
            points[i] = treeStart.GetChild(i);
        }

        result = null;
        yield return new WaitForSeconds(0.1f);

        findOutside();

        treeEnd.position = pos;
    }
    /// <summary>
    /// Cleared for two seconds by Hit, so overlapping bad objects cost at most one life in that
    /// window.
    /// </summary>
    bool canbehit = true;
    IEnumerator Hit()
    {
        canbehit = false;
        yield return new WaitForSeconds(2);
        canbehit = true;
    }

    public void getHit()
    {
        if (canbehit)
        {
            StartCoroutine(Hit());
            lives -= 1;


            // At zero lives ManagerScript takes over with the deepest point reached, and the
            // backup below is skipped.
            if (lives <= 0)
            {
                Livestext.text = "NO LIVES";
                ManagerScript.instance.endgame(lowestpoint);
                return;
            }

            // The integer Random.Range excludes its upper bound. With 4 stops it returns index 0,
            // 1 or 2, and with one stop Range(0,0) returns 0.
            Vector3 pos = treepoints[UnityEngine.Random.Range(0, treepoints.Count-1)];
            StartCoroutine(StopPoint(pos));
            // Moves the camera to 40 above the backup stop.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, pos.y+40, Camera.main.transform.position.z);
            Livestext.text = "Remaining Lives: " + lives;
        }
    }

    public void getHeal()
    {
        // Lives never exceed 5, so a heal at 5 changes nothing even though ColliderScripts still
        // destroys the pickup.
        if (lives < 5)
        {
            lives += 1;
            Livestext.text = "Remaining Lives: " + lives;
        }
    }

    //This makes it so you can see what is going on and when stop is free
    private void OnDrawGizmos()
    {
        if (drawIt)
        {
            if (result != null)
            {
                // Copies the hull into a list so it can be drawn as a closed loop in enumeration
                // order.
                List<Transform> resu = new List<Transform>();

                foreach (Transform tr in result)
                {
                    resu.Add(tr);
                }
                for (int i = 0; i < resu.Count - 1; i++)
                {
                    Gizmos.DrawLine(resu[i].position, resu[i + 1].position);
                }
                Gizmos.DrawLine(resu[0].position, resu[resu.Count - 1].position);
            }

            for (int i = 0; i < points.Length; i++)
            {
                Gizmos.color = Color.cyan;
                // Hull points draw yellow and the rest cyan.
                if (result != null && result.Contains(points[i]))
                {
                    Gizmos.color = Color.yellow;
                }
                Gizmos.DrawSphere(points[i].position, size);
            }
        }

        // The end point is drawn even when drawIt is off.
        Gizmos.DrawSphere(treeEnd.position, size);
    }

}
