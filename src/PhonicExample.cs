/*
 * When the space key is released, plays the footstep sound at this object's position with a random
 * pitch from 0.8 to 1.2.
 */
using Arugula.Audio;
using UnityEngine;

public class PhonicExample    :    MonoBehaviour
{
    [PhonicSound]    public string    footstep;
    
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            Phonic.Play(footstep,
                        Phonic.Position(transform.position),
                        Phonic.Pitch(Random.Range(0.8f, 1.2f))
            );
        }
    }
}
