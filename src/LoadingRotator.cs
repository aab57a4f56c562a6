/*
 * Spins its GameObject about the z axis at 650 degrees per second, about 1.8 turns. Multiplying by
 * the frame time keeps the speed independent of the frame rate.
 */
using UnityEngine;

public class LoadingRotator : MonoBehaviour {

    /// <summary>
    /// A negative z turns it clockwise as seen from the front.
    /// </summary>
    static Vector3 rotateAngle = new Vector3(0f, 0f, -650f);

    void Update()
    {
        this.gameObject.transform.Rotate(LoadingRotator.rotateAngle * Time.deltaTime);
    }
}
