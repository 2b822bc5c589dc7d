/*
 * Makes its GameObject follow the pointer's screen position while being dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NewBehaviourScript : MonoBehaviour, IDragHandler {
	public void OnDrag(PointerEventData eventData) 
	{
		gameObject.transform.position = eventData.position;
	}
}
