/*
 * Static helpers that read mouse and touch input to tell a plain click or tap from a drag, and to
 * report whether the pointer is over any UI element.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public class TouchHelper : MonoBehaviour {

    public static bool isNormalClick { get {
            // A mouse press counts only with no touches; a tap counts when its single touch ends
            // without having moved.
            return (Input.GetMouseButtonDown(0) && Input.touchCount == 0 || 
                ((Input.touchCount == 1) && (Input.touches[0].phase == TouchPhase.Ended) && !hasMoved));
        }
    }

    private static bool _hasMoved;
    public static bool hasMoved
    {
        get
        {
            // Latches movement: set on Moved, cleared on Began or when there isn't exactly one
            // touch; Stationary and Ended keep the last value, and it updates only when read.
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
                _hasMoved = true;

            else if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
                _hasMoved = false;

            else if (Input.touchCount == 0 || Input.touchCount > 1)
                _hasMoved = false;

            return _hasMoved;
        }
    }

    public static bool isOverMenuItem
    {
        get
        {

            PointerEventData pe = new PointerEventData(EventSystem.current);
            if (Input.touchCount == 0) pe.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            else if (Input.touchCount == 1) pe.position = new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pe, hits);
            return hits.Count > 0;
        }
    }
}
