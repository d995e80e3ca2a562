/*
 * The first Player-tagged collider to enter swaps a rail group: enableObject is shown and
 * disableObject hidden, each only if it is set, and fired keeps later entries from repeating this.
 */
using UnityEngine;

public class RailGroupHandler : MonoBehaviour
{
    public GameObject enableObject;
    public GameObject disableObject;

    private bool fired;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnTriggerEnter(Collider collider)
    {
        if(collider.CompareTag("Player") && fired == false)
        {
            fired = true;
            if (enableObject != null)
            {
                enableObject.SetActive(true);
            }
            if (disableObject != null)
            {
                disableObject.SetActive(false);
            }
        }
    }
}
