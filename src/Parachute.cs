/*
 * Tracks a one-way parachute state, Base to Open to Damage. Each call acts only from the preceding
 * state and fires the matching animator trigger. The renderer, hidden at start, is shown
 * activateDelay seconds after opening.
 */
using UnityEngine;

public class Parachute : MonoBehaviour 
{
    public ParachuteState state { get; private set; }

    public Renderer renderer;
    private Animator animator;

    public float activateDelay = 0.1f;
    
	void Start() 
    {
        animator = GetComponent<Animator>();

        renderer.enabled = false;

        state = ParachuteState.Base;
	}

	void Update() 
    {
	
	}

    void EnableRenderer()
    {
        renderer.enabled = true;
    }

    public void OpenParachute()
    {
        if (animator == null || state != ParachuteState.Base)
            return;


        state = ParachuteState.Open;
        animator.SetTrigger("Open");

        // Shows the canopy after the delay, 0.1 s by default.
        Invoke("EnableRenderer", activateDelay);
    }

    public void DamageParachute()
    {
        if (animator == null || state != ParachuteState.Open)
            return;


        state = ParachuteState.Damage;
        animator.SetTrigger("Damage");
    }
}
