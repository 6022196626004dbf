/*
 * Drives a floating virtual joystick over a touch area. A touch start claims one touch id, places
 * the center marker and knob under the finger, and captures the touch. Moves slide the knob within
 * radius of that start point and report the angle through onMove. Release tweens the knob back to
 * its rest point and fires onEnd. The touch id field acts as a lock: -1 lets a new touch begin,
 * and any other value makes begin ignore touches and makes move and end ignore other fingers.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
/// 用FairyGUI简单实现的虚拟摇杆功能
/// </summary>
public class JoystickModule : FairyGUI.EventDispatcher
{
    /// <summary>
    /// 回调
    /// </summary>
    public FairyGUI.EventListener onMove { get; private set; }
    public FairyGUI.EventListener onEnd { get; private set; }
    /// <summary>
    /// 圆形摇杆的半径
    /// </summary>
    public int radius { get; set; }

    /// <summary>
    /// Rest point, the center of joystick_center as laid out; the knob returns here after release.
    /// </summary>
    private float _InitX;
    private float _InitY;
    /// <summary>
    /// These positions are in GRoot local coordinates. The start position anchors the knob's
    /// offset, and the last position gives the delta for each move.
    /// </summary>
    private float _startStageX;
    private float _startStageY;
    private float _lastStageX;
    private float _lastStageY;

    private GButton _button;
    private GObject _touchArea;
    private GObject _thumb;
    private GObject _center;
    private int touchId; //-1表示无效
    private GTweener _tweener;
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="mainView"></param>
    public JoystickModule(GComponent mainView)
    {
        onMove = new EventListener(this, "onMove");
        onEnd = new EventListener(this, "onEnd");
        _button = mainView.GetChild("joystick").asButton;
        _button.changeStateOnClick = false;
        _thumb = _button.GetChild("thumb");
        _touchArea = mainView.GetChild("joystick_touch");
        _center = mainView.GetChild("joystick_center");
        _InitX = _center.x + _center.width / 2;
        _InitY = _center.y + _center.height / 2;
        touchId = -1;
        radius = 150;
        _touchArea.onTouchBegin.Add(OnTouchBegin);
        _touchArea.onTouchMove.Add(OnTouchMove);
        _touchArea.onTouchEnd.Add(OnTouchEnd);
    }
    //主动触发按钮
    public void Trigger(EventContext context)
    {
        // Lets another handler start the joystick with its own touch event; it is ignored while a
        // touch is already active.
        OnTouchBegin(context);
    }
    private void OnTouchBegin(EventContext context)
    {
        if (touchId == -1)//First touch
        {
            InputEvent evt = (InputEvent)context.data;
            touchId = evt.touchId;
            // Stops a return tween still running from the last release, so it cannot pull the knob
            // away from the new touch point.
            if (_tweener != null)
            {
                _tweener.Kill();
                _tweener = null;
            }
            //可能一开始就触摸在右半屏，这会造成摇杆位置不对，强制移动到左半屏
            Vector2 pt = GRoot.inst.GlobalToLocal(new Vector2(evt.x, evt.y));
            float bx = pt.x;
            float by = pt.y;
            //限定摇杆的位置范围
            _button.selected = true;
            // Clamps x to 0 through the touch area width and y to the touch area top through the
            // screen height before the knob is placed.
            if (bx < 0)
            {
                bx = 0;
            }
            else if (bx > _touchArea.width)
            {
                bx = _touchArea.width;
            }
            if (by > GRoot.inst.height)
            {
                by = GRoot.inst.height;
            }
            else if (by < _touchArea.y)
            {
                by = _touchArea.y;
            }
            _lastStageX = bx;
            _lastStageY = by;
            _startStageX = bx;
            _startStageY = by;
            _center.visible = true;
            _center.SetXY(bx - _center.width / 2, by - _center.height / 2);
            _button.SetXY(bx - _button.width / 2, by - _button.height / 2);
            float deltaX = bx - _InitX;
            // Angle in degrees from the rest point to the touch, with y growing downward; the
            // thumb is turned 90 degrees past it.
            float atan2 = Mathf.Atan2(by - _InitY, deltaX) * 180 / Mathf.PI;
            _thumb.rotation = atan2 + 90;
            // Capturing keeps move and end events coming to this listener after the finger leaves
            // the touch area.
            context.CaptureTouch();
        }
    }
    private void OnTouchEnd(EventContext context)
    {
        InputEvent evt = (InputEvent)context.data;
        if (touchId != -1 && evt.touchId == touchId)
        {
            touchId = -1;
            _thumb.rotation = _thumb.rotation + 180; //箭头掉个头
            _center.visible = false;


            // onEnd fires at once, before the 0.3 second return tween finishes. The tween's
            // completion resets the selection, the thumb and the center marker to rest.
            _tweener = _button.TweenMove(new Vector2(_InitX - _button.width / 2, _InitY - _button.height / 2), 0.3f)
                .OnComplete(() =>
                {
                    _tweener = null;
                    _button.selected = false;
                    _thumb.rotation = 0;
                    _center.visible = true;
                    _center.SetXY(_InitX - _center.width / 2, _InitY - _center.height / 2);
                });
            onEnd.Call();
        }
    }
    private void OnTouchMove(EventContext context)
    {
        InputEvent evt = (InputEvent)context.data;
        if (touchId != -1 && evt.touchId == touchId)
        {
            Vector2 pt = GRoot.inst.GlobalToLocal(new Vector2(evt.x, evt.y));
            float bx = pt.x;
            float by = pt.y;

            float moveX = bx - _lastStageX;
            float moveY = by - _lastStageY;

            _lastStageX = bx;
            _lastStageY = by;

            // Knob center offset from the start point, built by adding this move's delta to the
            // knob's current place.
            float newButtonX = _button.x + moveX;
            float newButtonY = _button.y + moveY;


            float offsetX = newButtonX + _button.width / 2 - _startStageX;
            float offsetY = newButtonY + _button.height / 2 - _startStageY;

            float rad = Mathf.Atan2(offsetY, offsetX); //摇杆弧度
            float degree = rad * 180 / Mathf.PI;
            _thumb.rotation = degree + 90;

            // Clamps each axis to the circle point at the same angle. With an offset of (300, 0)
            // and radius 150, rad is 0 and the max is (150, 0), so the offset becomes (150, 0).
            float maxX = radius * Mathf.Cos(rad);
            float maxY = radius * Mathf.Sin(rad);
            if (Mathf.Abs(offsetX) > Mathf.Abs(maxX))
            {
                offsetX = maxX;
            }
            if (Mathf.Abs(offsetY) > Mathf.Abs(maxY))
            {
                offsetY = maxY;
            }
            newButtonX = _startStageX + offsetX;
            newButtonY = _startStageY + offsetY;
            //限制摇杆位置不能超出屏幕
            if (newButtonX < 0)
            {
                newButtonX = 0;
            }
            if (newButtonY > GRoot.inst.height)
            {
                newButtonY = GRoot.inst.height;
            }
            _button.SetXY(newButtonX - _button.width / 2, newButtonY - _button.height / 2);
            // onMove gets the angle without the 90 degree turn, in the range Atan2 gives, -180 to
            // 180.
            onMove.Call(degree);
        }
    }
}
