/*
 * On contact with the player, asks PlayerTeleport to move in this trigger's direction (0 to 3,
 * starting from Up) and to destroy the parent ground.
 */
using UnityEngine;

public class TeleportTrigger : MonoBehaviour {

     [SerializeField] private Direction dir;

     enum Direction { Up, Right, Down, Left }

     void OnTriggerEnter(Collider hit) {
          if(hit.tag.Equals("Player")) {
             hit.GetComponent<PlayerTeleport>().Teleport((int)dir, transform.parent.gameObject);
          }
     }
}
