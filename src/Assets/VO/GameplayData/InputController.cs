/*
 * Turns touch input into cell selection, camera dragging, and a pinch gesture that opens the board
 * preview. Each frame Update walks Input.touches. A began touch raycasts into the cells layer and
 * hands the hit to GameLogic. A moved touch does the same and, when AllowDrag passes, pans
 * Camera.main. An ended touch snaps the camera and ends cell input. In preview mode, one-finger
 * drags are clamped against PreviewOffsetBegin and PreviewOffsetEnd using the view size from
 * CalcCameraSize; otherwise they are limited so the player stays inside the corners_cur viewport
 * rectangle. SetBlockFullScreen keeps a counter that shows an overlay and disables the component
 * while any block is held.
 */
using UnityEngine;

public class InputController : MonoBehaviourSingleton<InputController> {
    public GameLogic Game;
    public GameObject blockGameplayFullScreen;
    public CenterCamera canterCamera;
    public SettingsContainer settingsContainer;
    /// <summary>
    /// Counts began touches from finger ids 0 and 1; it is reset only when a pinch opens the board
    /// preview.
    /// </summary>
    int pinchCnt = 0;
    /// <summary>
    /// Screen positions where fingers 0 and 1 last began; these are the reference points for the
    /// pinch tests.
    /// </summary>
    Vector2 pinch0Pos = Vector2.zero;
    Vector2 pinch1Pos = Vector2.zero;

    int SelectableMask;
    bool wasDragging = false;

    [HideInInspector]
    public bool BlockDrag = false;

    [HideInInspector]
    public Vector3 PreviewOffsetBegin;

    [HideInInspector]
    public Vector3 PreviewOffsetEnd;

    /// <summary>
    /// Viewport-space (0 to 1) bottom-left and top-right bounds for the player's on-screen position
    /// while dragging outside preview mode, with one pair per aspect ratio.
    /// </summary>
    public Vector2 [] corners_16x9 = new Vector2[] {new Vector2(0.15f, 0.05f), new Vector2(0.96f, 0.96f)};
    public Vector2 [] corners_4x3 = new Vector2[] { new Vector2(0.15f, 0.05f), new Vector2(0.96f, 0.96f) };
    Vector2 [] corners_cur = new Vector2[] { new Vector2(0.15f, 0.05f), new Vector2(0.96f, 0.96f) };

    void Start() {
        // Bit mask with only the cells layer set, so the raycasts here hit nothing else.
        SelectableMask = (1 << GAMELayers.L_CELLS);

        // corners_cur is taken from the two aspect presets by Helpers.LerpVectorByAspects for the
        // current screen.
        corners_cur[0] = Helpers.LerpVectorByAspects(corners_16x9[0], corners_4x3[0]);
        corners_cur[1] = Helpers.LerpVectorByAspects(corners_16x9[1], corners_4x3[1]);
    }


    float width;
    float height;

    /// <summary>
    /// Converts the screen corners to world space to get the visible width and height. Both stay
    /// zero until this runs, so it must be called before preview drags rely on them.
    /// </summary>
    public void CalcCameraSize() {
        Vector3 botLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        width = topRight.x - botLeft.x;
        height =  topRight.y - botLeft.y;
    }

    /// <summary>
    /// Hides MonoBehaviour.enabled but only forwards to it; while it is false Unity stops calling
    /// Update, so no touch is processed.
    /// </summary>
    public new bool enabled {
        get { return base.enabled; }
        set { base.enabled = value;}
    }

    int blockCounterStack = 0;
    /// <summary>
    /// Calls nest as a counter: true adds one block, and false removes one without going below
    /// zero. For example, true, true, false leaves the count at 1, so the overlay stays on and
    /// input stays disabled until one more false arrives.
    /// </summary>
    public void SetBlockFullScreen(bool set) {
        bool blockState = !set;

        if(blockState) {
            blockCounterStack--;
            blockCounterStack = blockCounterStack < 0 ? 0 : blockCounterStack;
        } else {
            blockCounterStack++;
        }

        if(blockCounterStack > 0) {
            if(blockGameplayFullScreen != null) {
                blockGameplayFullScreen.SetActive(true);
            }

            enabled = false;
        } else {
            if(blockGameplayFullScreen != null) {
                blockGameplayFullScreen.SetActive(false);
            }

            enabled = true;
        }
    }

    bool isOnBlank = false;

    public bool canDrag = true;
    /// <summary>
    /// Camera dragging is refused while the touch is on a blank cell, during the listed game
    /// states, while the centering camera moves, while the player moves, or while any block is
    /// held.
    /// </summary>
    bool AllowDrag(GameLogic.STATE state) {
        if((!canDrag)
        || isOnBlank
        || (state == GameLogic.STATE.ST_INVALID)
            || (state == GameLogic.STATE.ST_MAGIC_WORKING)
            || (state == GameLogic.STATE.ST_SELECTING)
            || (state == GameLogic.STATE.ST_ENTERING)
            || (state == GameLogic.STATE.ST_LAND_BREAK)
            || (state == GameLogic.STATE.ST_GAMEOVER)
            || ((!CanDragCamCentering()))
            || Game.isPlayerMoving
            || blockCounterStack > 0
            || BlockDrag) {
            return false;
        }
        return true;
    }

    bool AllowBegan() {
        if(BlockDrag) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false only when the center-camera setting is on and the centering camera is still
    /// moving.
    /// </summary>
    bool CanDragCamCentering() {
        if( settingsContainer.GetCenterCam()) {
            if( canterCamera.IsMoving()) {
                return false;
            } else {
                return true;
            } 
        } else {
            return true;
        }
    }

    Vector3 deltaDrag = Vector3.zero;
    int dragFingerId = -1;
    /// <summary>
    /// Positions are in screen pixels. info starts with the mouse position and is overwritten per
    /// touch, and each touch is handled according to its own phase.
    /// </summary>
    void Update() {
        TouchInfo info = new TouchInfo();
        info.FingerID = -1;
        info.Position = (Vector2)Input.mousePosition;

        foreach(Touch touch in Input.touches) {
            if(touch.phase == TouchPhase.Began && AllowBegan()) {
                info.Position = touch.position;
                touchBegunLogic(info, Camera.main.ScreenPointToRay(touch.position));
                // The drag anchor starts at the new touch, so the first move pans by the finger's
                // own movement rather than from an older position.
                deltaDrag = touch.position;
                dragFingerId = touch.fingerId;

                //TOUCH FINGERS COUNT
                if(touch.fingerId == 0) {
                    pinchCnt++;
                    pinch0Pos = touch.position;
                }
                if(touch.fingerId == 1) {
                    pinchCnt++;
                    pinch1Pos = touch.position;

                } 
            }
            else if(touch.phase == TouchPhase.Moved) {
                info.Position = touch.position;
                // Cell input runs on every move, even when the camera drag below is refused.
                touchMovedLogic(info, Camera.main.ScreenPointToRay(touch.position));

                // When the drag is refused because the centering camera is moving, any
                // release-driven camera motion is stopped so the finger can take over.
                if(!AllowDrag(Game.State)) {
                    if(!CanDragCamCentering()) {
                        if(canterCamera.IsMovingRelease()) {
                            canterCamera.StopCameraForce();
                        }
                    }
                }

                if(AllowDrag(Game.State)) {

                    // A move from a different finger resets the anchor, so switching fingers
                    // doesn't jump the camera by the distance between them.
                    if(touch.fingerId != dragFingerId) {
                        deltaDrag = touch.position;
                        dragFingerId = touch.fingerId;
                    }
                    Vector3 cur_input_position = touch.position;
                    Vector3 cameraPosDelta = Vector3.zero;
                    // World-space distance the finger moved since the last handled move;
                    // subtracting it from the camera position keeps the board under the finger.
                    cameraPosDelta = Camera.main.ScreenToWorldPoint(cur_input_position) - Camera.main.ScreenToWorldPoint(deltaDrag);
                    deltaDrag.z = 0;
                    deltaDrag = cur_input_position;

                    Vector3 playerPos = PlayerLogic.Instance.playerCell.transform.position;
                    if(GameLogic.Instance.InPreviewMode) {
                        if(Input.touches.Length == 1) {
                            Camera.main.transform.position -= cameraPosDelta;

                            Vector3 sum = Camera.main.transform.position;


                            // Each flag is true when that edge of the view is at or beyond its
                            // bound: the left edge at or left of PreviewOffsetBegin.x, the right
                            // edge at or right of PreviewOffsetEnd.x, the top edge at or above
                            // PreviewOffsetBegin.y, and the bottom edge at or below
                            // PreviewOffsetEnd.y.
                            bool isXInside = false;
                            bool isYInside = false;
                            bool isYbInside = false;

                            bool isXbInside = false;

                            //if inside of camera
                            if(sum.x - 0.5f * width <= PreviewOffsetBegin.x) {
                                isXInside = true;
                            }

                            if(sum.x + 0.5f * width >= PreviewOffsetEnd.x) {
                                isXbInside = true;
                            }

                            if(sum.y + 0.5f * height >= PreviewOffsetBegin.y) {
                                isYInside = true;
                            }

                            if(sum.y - 0.5f * height <= PreviewOffsetEnd.y) {
                                isYbInside = true;
                            }

                            if(!(isXInside && isXbInside && isYInside && isYbInside)) {
                                Vector3 pos = Camera.main.transform.position;
                                // Only a view past exactly one side is snapped back; a view past
                                // both sides or past neither leaves that axis alone. With width
                                // 10, PreviewOffsetBegin.x 0, PreviewOffsetEnd.x 20 and camera x
                                // 3, the left edge at -2 passes 0 but the right edge at 8 misses
                                // 20, so x becomes 0 + 5 = 5.
                                if(!(isXInside && isXbInside)) {
                                    //lock edges
                                    if(isXInside) {
                                        pos.x = PreviewOffsetBegin.x + 0.5f * width;
                                        Camera.main.transform.position = pos;
                                    } else if(isXbInside) {
                                        pos.x = PreviewOffsetEnd.x - 0.5f * width;
                                        Camera.main.transform.position = pos;
                                    }
                                }

                                if(!(isYInside && isYbInside)) {
                                    if(isYInside) {
                                        pos.y = PreviewOffsetBegin.y - 0.5f * height;
                                        Camera.main.transform.position = pos;
                                    } else if(isYbInside) {
                                        pos.y = PreviewOffsetEnd.y + 0.5f * height;
                                        Camera.main.transform.position = pos;
                                    }
                                }
                            }
                        } else if(Input.touches.Length == 2) {
                            // Both fingers must have moved more than 15000 squared pixels (about
                            // 122 px) from where they began, and they must have begun more than
                            // 30000 squared pixels (about 173 px) apart.
                            if(pinchCnt >= 2) {
                                float f0_pinch = (Input.touches[0].position - this.pinch0Pos).sqrMagnitude;
                                float f1_pinch = (Input.touches[1].position - this.pinch1Pos).sqrMagnitude;
                                if(f0_pinch > 15000f && f1_pinch > 15000f) {
                                    if((pinch0Pos - pinch1Pos).sqrMagnitude > 30000f) {
                                        pinchCnt = 0;
                                        GameLogic.Instance.ShowBoardPreview();
                                    }
                                }
                            }
                        }
                    } else {
                        if(Input.touches.Length == 1) {
                            // Viewport point where the player would appear after this pan, since
                            // moving the player by the delta looks the same as moving the camera
                            // by minus the delta.
                            playerPos = Camera.main.WorldToViewportPoint(playerPos + cameraPosDelta);

                            // An axis is zeroed only when the player would be past a corner and
                            // the pan pushes it further out; pans back toward the middle still
                            // pass. With corners_cur[0].x at 0.15, a predicted x of 0.1 and a
                            // negative cameraPosDelta.x, the x pan is dropped.
                            if(playerPos.x < corners_cur[0].x) {
                                if(cameraPosDelta.x < 0) {
                                    cameraPosDelta.x = 0.0f;
                                }
                            } else if(playerPos.x > corners_cur[1].x) {
                                if(cameraPosDelta.x > 0) {
                                    cameraPosDelta.x = 0.0f;
                                }
                            }

                            if(playerPos.y < corners_cur[0].y) {
                                if(cameraPosDelta.y < 0) {
                                    cameraPosDelta.y = 0.0f;
                                }
                            } else if(playerPos.y > corners_cur[1].y) {
                                if(cameraPosDelta.y > 0) {
                                    cameraPosDelta.y = 0.0f;
                                }
                            }
                            Camera.main.transform.position -= cameraPosDelta;
                        } else if(Input.touches.Length == 2) {
                            if(pinchCnt >= 2) {
                                float f0_pinch = (Input.touches[0].position - this.pinch0Pos).sqrMagnitude;
                                float f1_pinch = (Input.touches[1].position - this.pinch1Pos).sqrMagnitude;
                                // Here both fingers must move more than 50000 squared pixels
                                // (about 224 px) and end up within 300000 squared pixels (about
                                // 548 px) of each other, so pinching the fingers together opens
                                // the preview.
                                if(f0_pinch > 50000f && f1_pinch > 50000f) {
                                    if((Input.touches[0].position - Input.touches[1].position).sqrMagnitude <= 300000f) {
                                        pinchCnt = 0;
                                        GameLogic.Instance.ShowBoardPreview();
                                    }
                                }
                            }
                        }

                    }

                    // Marks the drag so that the touch end snaps the camera; health bars are faded
                    // while panning.
                    wasDragging = true;
                    HealthbarManager.Instance.FadeOutAll();
                }

            } else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

                // The camera snap runs once per drag, and cell input then ends whether the touch
                // ended or was canceled.
                if(wasDragging) {
                    wasDragging = false;
                    GameLogic.Instance.SnapCameraDragRelease();
                }
                touchEndLogic(info, Camera.main.ScreenPointToRay(touch.position));
            }
        }
    }
    private Vector3 touchBasePosition = Vector3.zero;
    private Vector3 touchMovePosition = Vector3.zero;

    void touchBegunLogic(TouchInfo info, Ray ray) {
        RaycastHit hit;
        // Hits are limited to 100 units along the ray and to the cells layer; the start point is
        // recorded even when nothing is hit.
        if(Physics.Raycast(ray, out hit, 100f, SelectableMask)) {
            TouchBegan(info, hit.collider.gameObject);
        }
        touchBasePosition = (Vector3)info.Position;
        touchMovePosition = touchBasePosition;
    }

    void touchMovedLogic(TouchInfo info, Ray ray) {
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit, 100f, SelectableMask)) {
            TouchMoved(info, hit.collider.gameObject);
        }

        touchMovePosition = (Vector3)info.Position;
    }

    void touchEndLogic(TouchInfo info, Ray ray) {
       TouchEnded(info);
    }

    /// <summary>
    /// A collider named "blank" sets isOnBlank, which blocks camera drags until a touch hits
    /// another cell or the touch ends; such hits never reach GameLogic.
    /// </summary>
    public void TouchBegan(TouchInfo info, GameObject go) {
        if(go.name.Equals("blank")) {
            isOnBlank = true;
            return;
        }

        isOnBlank = false;

        Game.InputCellsBegan(go);
    }

    public void TouchMoved(TouchInfo info, GameObject go) {

        if(go.name.Equals("blank")) {
            isOnBlank = true;
            return;
        }

        isOnBlank = false;

        Game.InputCellsMoved(go);
    }

    public void TouchEnded(TouchInfo info) {
        isOnBlank = false;
        Game.InputCellsEnded();
    }

    /// <summary>
    /// Squared pixel distance between where the last touch began and its latest recorded move.
    /// </summary>
    public float GetDeltaSqrTouch() {
        return (touchMovePosition - touchBasePosition).sqrMagnitude;
    }

    /// <summary>
    /// True when any current touch reports a pressure of at least 1.0.
    /// </summary>
    public bool Is3DTouchReady() {
        foreach(Touch touch in Input.touches) {
            if(touch.pressure >= 1.0f) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Editor gizmos that mark PreviewOffsetBegin in red and PreviewOffsetEnd in blue.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(PreviewOffsetBegin, 0.5f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(PreviewOffsetEnd, 0.5f);
    }

}
