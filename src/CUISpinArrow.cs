/*
 * Plays the spin tick sound each time the wheel arrow's collider hits something.
 */
using UnityEngine;

public class CUISpinArrow : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D collision)
    {
        CSound.instance.PlaySfx("Spin-Tick", 0.0f, true);
    }

}
