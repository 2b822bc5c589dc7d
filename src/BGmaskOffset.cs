/*
 * Scrolls a UI element sideways by one unit each frame and wraps it to the other side once it
 * passes about 800 units. Start picks the starting offset, and Update writes the same vector to
 * both offsetMin and offsetMax, so the element keeps the size of its anchor area and only shifts.
 */
using UnityEngine;

public class BGmaskOffset : MonoBehaviour {

	public enum OffsetDirection{
		Left,
		Right,
	}

	public OffsetDirection offsetDir;
	/// <summary>
	/// When true, the element starts 800 units away on the side it scrolls in from instead of at 0.
	/// </summary>
	public bool outSide;

	RectTransform rectTrans;
	/// <summary>
	/// The y part is never set, so both offsets keep y at 0.
	/// </summary>
	Vector2 resetPos;

	// Use this for initialization
	void Start () {
		rectTrans = GetComponent<RectTransform>();

		if (outSide) {
			if (offsetDir == OffsetDirection.Left) {
				resetPos.x = 800f;
			} else if (offsetDir == OffsetDirection.Right) {
				resetPos.x = -800f;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (offsetDir == OffsetDirection.Left) {
			// This checks the value written on the previous frame, so x runs 0, -1 … -799 and then
			// jumps to 800, giving a range of -799 to 800.
			if (rectTrans.offsetMin.x <= -799f) {
				resetPos.x = 800f;
				rectTrans.offsetMin = resetPos;
				rectTrans.offsetMax = resetPos;
			} else {
				resetPos.x -= 1;
				rectTrans.offsetMin = resetPos;
				rectTrans.offsetMax = resetPos;
			}
		} else if (offsetDir == OffsetDirection.Right) {
			if (rectTrans.offsetMin.x >= 799f) {
				resetPos.x = -800f;
				rectTrans.offsetMin = resetPos;
				rectTrans.offsetMax = resetPos;
			} else {
				resetPos.x += 1;
				rectTrans.offsetMin = resetPos;
				rectTrans.offsetMax = resetPos;
			}
		}
	}
}
