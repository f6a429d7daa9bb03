/*
 * Space flips the target object's active state, and Return flips reflection on the water, which is
 * taken from this object when none is assigned.
 */
using UnityEngine;
using StylizedWaterShader;

public class RunTimeToggles : MonoBehaviour
{
    public GameObject targetObject;
    public StylizedWater sws;

    void Start()
    {
        if (!sws)
        {
            sws = GetComponent<StylizedWater>();
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            targetObject.SetActive(!targetObject.activeSelf);
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            sws.useReflection = !sws.useReflection;
        }
    }
}
