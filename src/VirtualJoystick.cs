/*
 * Turns pointer presses and drags on a UI image into inputDir, an XZ direction no longer than 1
 * that PlayerInput reads, and moves the knob (the first child) to match. Releasing the pointer
 * resets both to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler{

     private Image jsContainer;
     private Image joystick;

     [HideInInspector]
     public Vector3 inputDir;
     void Start()
     {
         jsContainer = GetComponent<Image>();
         joystick = transform.GetChild(0).GetComponent<Image>();
     }
     public void OnDrag(PointerEventData ped)
     {
         Vector2 pos = Vector2.zero;
         RectTransformUtility.ScreenPointToLocalPointInRectangle(jsContainer.rectTransform, ped.position, ped.pressEventCamera, out pos);
         pos.x = (pos.x / jsContainer.rectTransform.sizeDelta.x);
         pos.y = (pos.y / jsContainer.rectTransform.sizeDelta.y);
         // This maps the local point to the range -1 to 1 for pivots 0 and 1. With pivot 0, a
         // point three quarters of the way across gives 0.5.
         float x = (jsContainer.rectTransform.pivot.x == 1) ? pos.x * 2 + 1 : pos.x * 2 - 1;
         float y = (jsContainer.rectTransform.pivot.y == 1) ? pos.y * 2 + 1 : pos.y * 2 - 1;
         inputDir = new Vector3(x, 0, y);
         // A corner drag of (1, 0, 1) is cut down to about (0.71, 0, 0.71).
         inputDir = (inputDir.magnitude > 1) ? inputDir.normalized : inputDir;
    
         // At full deflection, the knob sits a third of the container size away from the centre.
         joystick.rectTransform.anchoredPosition = new Vector3(inputDir.x * (jsContainer.rectTransform.sizeDelta.x / 3), inputDir.z * jsContainer.rectTransform.sizeDelta.y / 3);
     }
     public void OnPointerDown(PointerEventData ped )
     {
         OnDrag(ped);
     }
     public void OnPointerUp(PointerEventData ped)
     {
          inputDir = Vector3.zero;
          joystick.rectTransform.anchoredPosition = Vector3.zero;
     }
}
