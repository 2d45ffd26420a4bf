/*
 * Moves a target Transform in world space by the pointer's drag while the primary mouse button is
 * held, and the owner must call Update every frame. The press frame only records the origin. Each
 * later frame moves by the change since the previous frame, scaled per axis and inverted by
 * default.
 */
using UnityEngine;

public class ObjectDrag
{
    public float DragSpeedX = 17.7f;
    public float DragSpeedY = 10f;
    
    private Transform _target;
    private bool _invertPos;
    private Vector3 _dragOrigin;

    public ObjectDrag(Transform defaultTarget)
    {
        SetTarget(defaultTarget, true);
    }

    public void SetTarget(Transform target, bool invertPos)
    {
        _target = target;
        _invertPos = invertPos;
    }

    public void Update()
    {
        if (_target == null)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            _dragOrigin = Input.mousePosition;
            return;
        }
		
        if (!Input.GetMouseButton(0)) 
        {
            return;
        }

        // The screen-pixel delta becomes a viewport fraction. On a full-screen camera 1920 pixels
        // wide, 96 pixels is 0.05, which moves 0.05*17.7, about 0.89 units on x.
        var pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - _dragOrigin);
        if (_invertPos)
        {
            pos *= -1;
        }
        
        var move = new Vector3(pos.x * DragSpeedX, pos.y * DragSpeedY, 0);
        _target.Translate(move, Space.World);
        _dragOrigin = Input.mousePosition;
    }
}
