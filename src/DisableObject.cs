/*
 * Deactivates its own GameObject on the first EventTrigger call; the fired flag makes any later
 * call do nothing.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour
{
    private bool fired;

    void Start()
    {
        fired = false;
    }

    void Update()
    {
        
    }

    public void EventTrigger()
    {
        if (fired)
        {
            return;
        }
        fired = true;
        this.gameObject.SetActive(false);
    }
}
