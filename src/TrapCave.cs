using UnityEngine;

public class TrapCave : MonoBehaviour
{
    public Animator         animator;   //애니메이터
    private bool            fired;      //발동 여부
    // Use this for initialization
    void Start ()
    {  
        fired = false;
    }
    
    // Update is called once per frame
    void Update ()
    {

    }

    /// <summary>
    /// Only the first call triggers "Cave"; animator is optional.
    /// </summary>
    public void EventTrigger()
    {
        if (fired == true)
            return;

        fired = true;

        if (animator != null)
        {
            animator.SetTrigger("Cave");
        }
    }
}
