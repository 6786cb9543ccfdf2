/*
 * Turns animation footstep calls into sounds. It reads the Animator's Speed so only the gait
 * matching the current speed posts through the shared SoundProfileManager, keyed by this object's
 * PlayerType.
 */
using UnityEngine;

public class CharacterAnimMovementSounds : MonoBehaviour
{
    public PlayerType type;
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void PlayFootstepSFX(string type)
    {
        if(SoundProfileManager.instance != null && animator != null)
        {
            
            float speed = animator.GetFloat("Speed");
            // Speed 4 splits the gaits: a walk call at speed 3 plays, while one at speed 5 plays
            // nothing.
            if(type == "walk" && speed <= 4)
            {
                SoundProfileManager.instance.PlaySoundEvent(this, "walk");
            }
            else if(type == "run" && speed > 4)
            {
                SoundProfileManager.instance.PlaySoundEvent(this, "run");
            }
            
            if(type == "land") {
                SoundProfileManager.instance.PlaySoundEvent(this, "run");
            }
        }
    }
}
