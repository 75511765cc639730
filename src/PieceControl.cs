/*
 * Makes a sprite piece draggable. A press accepted by checkCallBack starts a drag, the piece
 * follows the pointer, and when the drag ends pieceChkCallBack judges it and the piece glides to a
 * target. A correct piece that moved away from its start spins toward finished_position, reports
 * button_id, calls finishPiece and destroys itself. A correct piece that barely moved returns to
 * its start, and a wrong one reports button_ng and glides to finished_position, both ending in
 * IDLE. Every callback is invoked without a null check, so the owner must set them before any
 * press.
 */
using UnityEngine;

public class PieceControl : MonoBehaviour {

    public delegate bool PushCallBackPos(int button_id, Vector3 pos);
    public delegate bool CheckCallBack(int button_id);
    public delegate bool PieceChkCallBack(int piece_id);
    /// <summary>
    /// Converts a screen pointer position into the plane the piece sits on. Every drag position
    /// goes through it.
    /// </summary>
    public delegate Vector3 PosChgCallBack(Vector3 mouse_pos);
    public delegate void FinishPiece(PieceControl control);

    public PushCallBackPos pushCallBackPos;
    public CheckCallBack checkCallBack;
    public PieceChkCallBack pieceChkCallBack;
    public PosChgCallBack posChgCallBack;
    public FinishPiece finishPiece;

    /// <summary>
    /// When true, the piece keeps the point where it was grabbed instead of centring on the
    /// pointer.
    /// </summary>
    static bool IS_ENABLE_GRAB_OFFSET = true;
    /// <summary>
    /// Snap speeds are per second and multiplied by deltaTime. At 60 fps, a frame moves at least
    /// 0.01 and at most 0.8 units.
    /// </summary>
    static float SNAP_SPEED_MIN = 0.01f * 60;
    static float SNAP_SPEED_MAX = 48;
    /// <summary>
    /// So small that almost any pointer movement counts as a flick.
    /// </summary>
    static float FLICK_DISTANCE = 0.000001f;

    public int id = -1;
    /// <summary>
    /// Ids reported through pushCallBackPos: button_id for an accepted flick and button_ng for a
    /// wrong piece.
    /// </summary>
    public int button_id = -1;
    public int button_ng = -1;
    /// <summary>
    /// Set on press and cleared on release. If it is clear during DRAGING, the drag ends.
    /// </summary>
    bool is_now_dragging = false;
    /// <summary>
    /// Set on press and cleared only when a snap arrives, so new presses are ignored until then.
    /// </summary>
    bool is_trigger = false;

    Vector3 grab_offset = Vector3.zero;

    public Vector3 finished_position;
    public Vector3 start_position;
    public Quaternion start_rotation;
    public Vector3 start_scale;
    public float height_offset ;
    public float roll;

    float snap_rotation = 30.0f;

    Vector3 flick_pos;

    float snap_scale_st;
    float snap_scale_ed = 0.01f;
    float snap_scale = 2.0f;


    enum STEP
    {
        NONE = -1,
        IDLE,
        DRAGING,
        FINISHED,
        SNAPPING,
        NUM,
    }

    STEP step = STEP.NONE;
    STEP next_step = STEP.NONE;
    STEP next_step_snap;
    
    Vector3 snap_target;

    void Awake()
    {
        // finished_position starts at the spawn point, and because it is public it can be
        // reassigned before a drag.
        finished_position = transform.position;
        start_position = transform.position;
        start_rotation = transform.localRotation;
        start_scale = transform.localScale;
    }

    void Start ()
    {
        step = STEP.IDLE;
    }
	
	void Update () 
    {
        // ステップ開始
        if (step == STEP.IDLE && is_trigger) {
            // ドラッグ開始
            next_step = STEP.DRAGING;
        }
        // Marks the frame in which the drag ends. The scale step later in this Update reads it.
        bool isOk = false;

        // ステップ処理
        switch ( step )
        {
        case STEP.DRAGING:
            // ドラッグ中
            Vector3 mouse_pos = Input.mousePosition;
            Vector3 now_point = posChgCallBack(mouse_pos); // マウスの座標系→オブジェクトを置いてある座標系
            // Releasing ends the drag. While held, the drag ends once the pointer is 2 *
            // FLICK_DISTANCE from start_position.
            if (!is_now_dragging) {
                isOk = true;
            } else if (Vector3.Distance(start_position, now_point) >= 2 * FLICK_DISTANCE) {
                is_now_dragging = false;
                isOk = true;
            }
            if(isOk) {
                // ドラッグ終了？
                next_step = STEP.SNAPPING;

                if (is_ok_piece()) {
                    flick_pos = now_point;

                    // The pointer's distance from start_position decides between a flick that
                    // finishes and a return to start.
                    if (Vector3.Distance (start_position, flick_pos) >= FLICK_DISTANCE) {
                        // フリック範囲ならゲーム的に定位置へ
                        snap_target = finished_position;
                        next_step_snap = STEP.FINISHED;
                        pushCallBackPos(button_id, mouse_pos);

                    } else {
                        // フリック範囲でなければスナップ（スナップ後IDLE)
                        snap_target = start_position;
                        next_step_snap = STEP.IDLE;
                    }
                } else {
                    // 定位置へ戻る
                    snap_target = finished_position;
                    next_step_snap = STEP.IDLE;
                    pushCallBackPos(button_ng, mouse_pos);
                }
            }
            break;

        case STEP.SNAPPING:
            // Arrival is checked before this frame's movement, so it is seen one frame after the
            // piece lands.
            if ((transform.position - snap_target).magnitude < 0.0001f) {
                // Clearing is_trigger lets OnMouseDown start a new drag once the piece is IDLE
                // again.
                is_trigger = false;
                next_step = next_step_snap;
            }
            break;
        }

        // 次のステップ
        if (next_step != STEP.NONE) {
            // 現ステップ終了処理
            step = next_step; 
            next_step = STEP.NONE;
            // 次ステップ開始処理
            switch (step){
            case STEP.IDLE:
                break;
            case STEP.DRAGING:
                begin_dragging();
                break;
            case STEP.FINISHED:
                // finishPiece runs once, and then the FINISHED frame code below destroys the
                // object in the same Update.
                finishPiece(this);
                break;
            default:
                break;
            }
        }

        // ステップ毎のフレーム処理
        switch(step){
        case STEP.DRAGING:
            do_dragging();
            break;
        case STEP.SNAPPING:
            Vector3 now_pos;
            // The piece moves a quarter of the remaining gap per frame at 60 fps, scaled for other
            // frame rates. A gap of 10 gives 2.5, which is clamped to 0.8. A gap of 0.03 gives
            // 0.0075, which is below 0.01, so the piece jumps onto the target.
            Vector3 dist =  snap_target - transform.position;
            dist *= 0.25f * (60 * Time.deltaTime);
            now_pos = transform.position + dist;

            Vector3 diff = now_pos - transform.position;
            float min = SNAP_SPEED_MIN * Time.deltaTime;
            float max = SNAP_SPEED_MAX * Time.deltaTime;
            if ( diff.magnitude < min ){
                transform.position = snap_target;

            }else{
                if ( diff.magnitude > max ){
                    diff *= max / diff.magnitude;
                    now_pos = transform.position + diff;
                }
                transform.position = now_pos;
            }

            if (is_ok_piece() && next_step_snap == STEP.FINISHED) {
                Vector3 angle =  transform.rotation.eulerAngles;
                // Adds 30 degrees per frame whatever the frame time, wrapping below 360.
                angle.z += snap_rotation;
                if (angle.z >= 360) {
                    angle.z -= 360;
                }
                transform.rotation = Quaternion.Euler( angle );
            }

            // スケール縮小はSNAPPING中ずっと（開始時とOK時は拡大）
            if (is_ok_piece() && isOk) {
                // Runs only in the frame the drag ended. It doubles the scale, makes the sprite
                // opaque white, and records the doubled size as the start of the shrink.
                snap_scale_st = transform.localScale.x * snap_scale;
                transform.localScale = new Vector3(snap_scale_st, snap_scale_st, 1);
                this.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }else if (is_ok_piece()){
                // Shrinks from snap_scale_st to 0.01 by horizontal progress: start gap 4, moved 1
                // gives t 0.25, so scale 2 becomes 1.5025. A target with the same x as the start
                // leaves the scale unchanged, and so does a wrong piece.
                Vector3 target_diff = snap_target - start_position;
                Vector3 now_diff = now_pos - start_position;
                float target = Mathf.Abs(target_diff.x);
                float now = Mathf.Abs(now_diff.x);
                if (target > 0f) {
                    float size = Mathf.Lerp(snap_scale_st, snap_scale_ed, now / target);
                    transform.localScale = new Vector3(size, size, 1);
                }
            }
            break;

        case STEP.FINISHED:
            // 自殺
            Destroy(gameObject);
            break;

        }

    }

    /// <summary>
    /// Stores the gap between piece and pointer at drag start. do_dragging adds it back every
    /// frame, so the piece does not jump to the pointer.
    /// </summary>
    void begin_dragging()
    {
        Vector3 mouse_pos = Input.mousePosition;
        Vector3 now_point = posChgCallBack(mouse_pos); // マウスの座標系→オブジェクトを置いてある座標系
        if (IS_ENABLE_GRAB_OFFSET)
        {
            grab_offset = transform.position - now_point;
        }
    }
    void do_dragging() 
    {
        Vector3 mouse_pos = Input.mousePosition;
        Vector3 now_point = posChgCallBack(mouse_pos); // マウスの座標系→オブジェクトを置いてある座標系
        transform.position = now_point + grab_offset;
    }

    bool is_ok_piece() 
    {
        return pieceChkCallBack(id);
    }
    
    Vector3 GetFinishedPosition()
    {
        return transform.position;
    }

        
    void OnMouseDown()
    {
        // A press is ignored while an earlier one is still being handled, because is_trigger stays
        // set until a snap ends.
        if (checkCallBack (button_id) && (!is_trigger)) {
            is_trigger = true;
            is_now_dragging = true;
        }
    }

    void OnMouseUp () 
    {
        if (is_now_dragging) {
            is_now_dragging = false;
        }

    }

}
