/*
 * On a left mouse press, casts a ray from the main camera through the cursor and spawns a copy of
 * particle where it hits a collider.
 */
using UnityEngine;

public class LPP_ClickSpawnParticle : MonoBehaviour
{
   public GameObject particle;
    // Use this for initialization
    void Start ()
    {
    }
    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            RaycastHit hit = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                GameObject part = Instantiate(particle);
                // The template's own position is used as an offset from the hit point.
                part.transform.position = hit.point + particle.transform.position;
                part.SetActive(true);
            }
        }
    }

              
 }
