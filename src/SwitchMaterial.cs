/*
 * Replaces the MeshRenderer's shared material with one of four assigned materials, chosen by
 * index.
 */
using UnityEngine;

public class SwitchMaterial : MonoBehaviour
{

    private MeshRenderer rend;

    public Material mat1;
    public Material mat2;
    public Material mat3;
    public Material mat4;

    // Use this for initialization
    void Start()
    {
        rend = GetComponent<MeshRenderer>();
    }

    //material to use
    public void SwitchMat(int index)
    {
        // Indices 0 to 3 map to mat1 to mat4; any other index leaves the material unchanged.
        switch (index)
        {
            case 0:
                rend.sharedMaterial = mat1;
                break;
            case 1:
                rend.sharedMaterial = mat2;
                break;
            case 2:
                rend.sharedMaterial = mat3;
                break;
            case 3:
                rend.sharedMaterial = mat4;
                break;
        }
    }

}
