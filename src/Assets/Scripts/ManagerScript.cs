/*
 * Scrolls the main camera down at 40 units per second during play and scatters batches of bad
 * objects below it. Once endgame is called it runs the ending: it pauses, snaps near the final
 * depth, climbs back to y 400 and widens the view. It then frees the tree's visual pieces to fall,
 * with the ended and endupdates flags marking each stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManagerScript : MonoBehaviour
{
    /// <summary>
    /// Centres of batches already spawned, checked by litter so the same depth is not littered
    /// twice.
    /// </summary>
    List<Vector3> usedLitters = new List<Vector3>();

    public Camera cam;

    public static ManagerScript instance;

    public GameObject badObject;
    public Transform[] batches;
    int batchnum;

    public GameObject treeScript;
    public GameObject treevis;
    void Start()
    {
        instance = this;
    }

    bool batched;
    bool ended;
    bool campaused;
    bool endupdates;

    private void Update()
    {
        if (!endupdates)
        {
            if (!ended)
            {
                if (!campaused)
                {
                    Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - 40 * Time.deltaTime, Camera.main.transform.position.z);

                    // Passes when the rounded-up depth is 1 past a multiple of 100. For example, y
                    // -101.3 gives ceil -101, abs 101, and mod 100 equals 1. The batched flag then
                    // blocks repeats for one second.
                    if (Mathf.Abs(Mathf.CeilToInt(Camera.main.transform.position.y)) % 100 == 1)
                    {
                        if (!batched)
                        {
                            litter(20, new Vector3(0, Camera.main.transform.position.y, 0));
                            StartCoroutine(litterpause());
                        }
                    }
                }
            }
            else
            {
                // After campanup sets ended, the camera climbs at 70 units per second. It then
                // eases the field of view toward 90, halving the gap each frame until it passes
                // 89.
                if(Camera.main.transform.position.y < 400)
                {
                    Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 70 * Time.deltaTime, Camera.main.transform.position.z);
                }
                else if (Camera.main.transform.position.y > 400)
                {
                    if(cam.fieldOfView < 89)
                    {
                        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 90, 0.5f);
                    }
                    else
                    {
                        foreach(Transform child in treevis.transform)
                        {
                            child.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                        } 
                        endupdates = true;
                    }

                }
            }
        }
    }

    void litter(int amount, Vector3 position)
    {
        foreach(Vector3 usedlitter in usedLitters)
        {
            // Batches sit 300 below the given depth, with the sign forced negative. Any earlier
            // batch within 200 units of that centre cancels this one.
            if(Vector3.Distance(new Vector3(position.x, -(Mathf.Abs(position.y)+300), position.z), usedlitter) < 200)
            {
                return;
            }
        }
        usedLitters.Add(new Vector3(position.x, -(Mathf.Abs(position.y) + 300)));
        for (int i = 0; i < amount; i++)
        {
            Vector3 dir = Random.insideUnitCircle * 200;
            Instantiate(badObject, position + new Vector3(dir.x, dir.y-(Mathf.Abs(position.y)+300), 0), transform.rotation, batches[batchnum]);

        }

        if(batchnum < batches.Length - 1)
        {
            batchnum++;
        }
        else
        {
            batchnum = 0;
        }

        }

    IEnumerator litterpause()
    {
        batched = true;
        yield return new WaitForSeconds(1);
        batched = false;
    }

    /// <summary>
    /// Snaps the camera 25 units below the final depth between two one-second pauses, then sets
    /// ended.
    /// </summary>
    IEnumerator campanup(float end)
    {
        yield return new WaitForSeconds(1f);
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, end - 25, Camera.main.transform.position.z);
        yield return new WaitForSeconds(1f);
        ended = true;

    }

    /// <summary>
    /// Stops the scroll and disables TreeCreator so the tree no longer follows the cursor.
    /// </summary>
    public void endgame(float endpoint)
    {
        campaused = true;
        TreeCreator.instance.enabled = false;
        StartCoroutine(campanup(endpoint));
        
    }
}
