/*
 * Copies its trigger state into the enemy's playerInSight flag; any collider entering or leaving
 * sets it, whatever its tag.
 */
using UnityEngine;

public class RangedEnemyPlayerTracker : MonoBehaviour
{
    [SerializeField] private RangedEnemyBehaviour rangedEnemyBehaviour;

    private void OnTriggerEnter2D(Collider2D col)
    {
        rangedEnemyBehaviour.playerInSight = true;
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        rangedEnemyBehaviour.playerInSight = false;
    }
}
