/*
 * Makes a cloud drift around its starting position. It picks a random target within
 * vibrationRadius on x and y and moves toward it at cloudSpeedCoeff units per second. When the
 * direction to the target changes, it picks a new target. z never changes.
 */
using UnityEngine;
using System.Collections;

public class WorldCloud : MonoBehaviour {

    public float vibrationRadius = 50;
    public float cloudSpeedCoeff = 10;

	// Use this for initialization
	void Start () {
        StartCoroutine(StartAnimationCoroutine());
    }

    IEnumerator StartAnimationCoroutine() {
        // Targets are always taken around this first position, so the cloud cannot wander away
        // over time.
        Vector3 initPosition = transform.position;
        float zPos = transform.position.z;

        while (true) {
            Vector3 aimPosition = new Vector3(initPosition.x + Random.Range(-vibrationRadius, vibrationRadius), initPosition.y + Random.Range(-vibrationRadius, vibrationRadius), zPos);
            Vector3 direction = (aimPosition - transform.position).normalized;
            // Moving continues only while the recomputed direction still equals the first one.
            // Passing the target reverses the direction and ends the leg.
            while((aimPosition - transform.position).normalized == direction) {
                transform.position += direction * cloudSpeedCoeff * Time.deltaTime;
                yield return null;
            }
            // One extra frame passes between legs.
            yield return null;
        }
    }

    private void OnDestroy() {
        StopAllCoroutines();
    }
}
