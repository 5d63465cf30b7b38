/*
 * Spins each listed object about its z axis every frame at speeds[i] degrees per second, so speeds
 * needs at least as many entries as objects.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MainMenuScripts : MonoBehaviour
{
    public Transform[] objects;
    public float[] speeds;
    public Button playbutton;

    void Update()
    {
        int i = 0;
        foreach (Transform obj in objects)
        {
            obj.rotation = Quaternion.Euler(new Vector3(obj.eulerAngles.x, obj.eulerAngles.y, obj.eulerAngles.z + speeds[i]*Time.deltaTime)); 
            i++;
        }
    }
}
