/*
 * Moves the player to the next ground tile. Teleport blocks repeat teleports and input, and
 * destroys the current ground. A coroutine spawns new ground 4.5 units away, parents the player to
 * it, and tweens it back to the origin over 0.5 seconds before re-enabling both.
 */
using UnityEngine;
using System.Collections;

public class PlayerTeleport : MonoBehaviour {

     [SerializeField] private GameObject ground;
     private bool canTeleport = true;

     public void Teleport(int dir,GameObject currentGround) {
          if(canTeleport) {
                canTeleport = false;

                BroadcastMessage("Teleporting", false);

                // Direction 0 is +z, 1 is +x, 2 is -z and 3 is -x.
                switch(dir) {
                     case 0:
                            StartCoroutine(CreateGround(new Vector3(0, 0, 4.5f)));
                     break;

                     case 1:
                            StartCoroutine(CreateGround(new Vector3(4.5f, 0, 0)));
                     break;

                     case 2:
                            StartCoroutine(CreateGround(new Vector3(0, 0, -4.5f)));
                     break;

                     case 3:
                            StartCoroutine(CreateGround(new Vector3(-4.5f, 0, 0)));
                     break;
                }

                Destroy(currentGround);
          }
     }

     private IEnumerator CreateGround(Vector3 pos) {
     	 var newGround = Instantiate(ground,pos,Quaternion.identity);
         transform.SetParent(newGround.transform);

         // For ground spawned at (4.5, 0, 0), the player sits at local (-1.35, 0, 0).
         transform.localPosition = Vector3.zero - (pos * 0.3f);

     	 iTween.MoveTo(newGround, iTween.Hash("position", Vector3.zero, "time", 0.5f, "easeType", "easeInQuad"));

     	 yield return new WaitForSeconds(0.5f);

     	 canTeleport = true;
     	 BroadcastMessage("Teleporting", true);
     }
}
