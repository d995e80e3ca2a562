/*
 * Plays the animator's "Use" trigger when ChangeDirection is called, and does nothing without an
 * animator.
 */
using UnityEngine;

public class Directionpole : MonoBehaviour
{
    public Animator animator;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void ChangeDirection()
    {
        if(animator != null)
        {
            animator.SetTrigger("Use");
        }
    }
}
