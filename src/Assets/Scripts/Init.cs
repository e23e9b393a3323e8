/*
 * Runs a falling-block game on a single MonoBehaviour that keeps all game state in static fields.
 * Start builds the sprites, the score and limit digits, and the bottom-row cell list. Update
 * throttles button presses, sends touch, mouse and key input to the move methods, and on each
 * gravity tick runs Down, CreateFig, Stop, ClearClstFig, DownClstFig, Win and Speed in that order.
 * The falling figure is Cfig and landed figures collect in CLstFig. Figure sprites are reused from
 * the CHeap pool by FromHeap and parked again by ToHeap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Init : MonoBehaviour
{
    /// <summary>
    /// Distance of one move or gravity tick. A cell is 0.4 wide, so one step is half a cell.
    /// </summary>
    private const float step = 0.2f;
    /// <summary>
    /// Number of cell centres in the bottom row. DownClstFig compares its match count with this
    /// value.
    /// </summary>
    private const int nPanelX = 11;
    private const int nPanelY = 23;
    /// <summary>
    /// Panel bounds. CheckPanel, Left, Right and Down round positions to one decimal before
    /// comparing against them.
    /// </summary>
    private const float minXpanel = -2.2f;
    private const float maxXpanel = 2.2f;
    private const float minYpanel = -4.6f;
    /// <summary>
    /// Score thresholds. Speed compares count against them to shorten the gravity interval.
    /// </summary>
    private const float level1 = 10f;
    private const float level2 = 20f;
    private const float level3 = 30f;
    private const float level4 = 40f;
    private const float level5 = 50f;
    private const float level6 = 60f;
    private const float level7 = 70f;
    private const float level8 = 80f;
    private const float level9 = 90f;
    private static readonly Vector3 beginCamera = new Vector3(0f, 0f, -10f);
    private static readonly Vector3 scaleFig = new Vector3(2.5f, 2.5f, 0f);
    private static readonly Vector3 startPosFig = new Vector3(0f, 4.8f, 0f);
    /// <summary>
    /// Parking spot for pooled figure sprites, far outside the ±2.2 panel. FromHeap treats a figure
    /// whose x equals 100 as free.
    /// </summary>
    private static readonly Vector3 heapPosFig = new Vector3(100f, 10f, 0f);
    /// <summary>
    /// Digit sprite data indexed by digit value. Entry i is drawn for digit i.
    /// </summary>
    public static List<byte[]> LstCif = new List<byte[]> { Res.c0, Res.c1, Res.c2, Res.c3, Res.c4, Res.c5, Res.c6, Res.c7, Res.c8, Res.c9 };
    static ACL Ccount = null;
    /// <summary>
    /// Number of figures spawned since the last reset. Count increments it on every spawn, and Win
    /// compares it with max_count.
    /// </summary>
    static int count = 0;
    static ACL Cmax_count = null;
    /// <summary>
    /// Spawn count that triggers Win. It starts at 100 and grows by 10 on each win.
    /// </summary>
    static int max_count = 100;
    /// <summary>
    /// The currently falling figure, or null between landing and the next spawn.
    /// </summary>
    static ACL Cfig = null;
    /// <summary>
    /// Landed figures. Collision checks test the falling figure against every entry in its LstC.
    /// </summary>
    static ACL CLstFig = new ACL();
    /// <summary>
    /// A pressed on-screen button waiting for Update to restore its scale, or null. While it is
    /// set, further button taps are ignored.
    /// </summary>
    static ACL CClick = null;
    /// <summary>
    /// Centres of the bottom-row cells, filled once by CreateLstStepCenterPanel.
    /// </summary>
    static List<Vector2> LstStepCenterPanel = new List<Vector2>();
    /// <summary>
    /// Seconds between gravity ticks. Update accumulates delta and moves the figure down when delta
    /// passes this value.
    /// </summary>
    static float speed = 0.5f;
    static float delta = 0.0f;
    /// <summary>
    /// When true, gravity and all four move methods do nothing until Refr clears it.
    /// </summary>
    static bool stop = false;
    /// <summary>
    /// Makes sure GO.ONrepUpdate is called only for the first exception caught in Update.
    /// </summary>
    static bool fErrorUpdate = false;
    static ACL CHeap = new ACL();
    /// <summary>
    /// Counter used to give each newly created figure sprite a unique name and text.
    /// </summary>
    static int iFig = 0;
    /// <summary>
    /// Throttle for the transparent direction zones, holding the remaining seconds in n. While it
    /// is set, zone taps are ignored.
    /// </summary>
    static ACL CDelClick = null;

    private void Awake() { }

    private void Start()
    {
        try
        {
            // InitCamera throws when no camera is found. The catch below then skips all remaining
            // setup.
            InitCamera();
            GO.CreateSprite("bg2", GO.Color_bg2, new Vector3(0f, 0f, 1f), 440, 920, false);
            //
            GO.CreateSprite("backspace", Res.backspace, new Vector3(-2f, 4.7f, -1f), new Vector3(1.7f, 1.7f, 1f), true);
            GO.CreateSprite("question", Res.question, new Vector3(-1.1f, 4.7f, -1f), new Vector3(1.7f, 1.7f, 1f), true);
            GO.CreateSprite("refr", Res.refr, new Vector3(1.3f, 4.7f, -1f), new Vector3(1.7f, 1.7f, 1f), true);
            //
            GO.CreateSprite("bg1_", GO.Color_bg1, new Vector3(0f, -8.6f, -1f), 440, 800, false);
            //
            GO.CreateSprite("ver2", Res.c2, new Vector3(-1.62f, 4.7f, 0f), new Vector3(0.8f, 0.8f, 0f), false);
            GO.CreateSprite("ver1", Res.point, new Vector3(-1.54f, 4.7f, 0f), new Vector3(0.8f, 0.8f, 0f), false);
            GO.CreateSprite("ver0", Res.c3, new Vector3(-1.46f, 4.7f, 0f), new Vector3(0.8f, 0.8f, 0f), false);
            //
            GO.CreateSprite("u", GO.ColorTransparent, new Vector3(0f, 0.65f, 0f), 300, 722, true);
            GO.CreateSprite("r", GO.ColorTransparent, new Vector3(2.65f, -0.5f, 0f), 220, 950, true);
            GO.CreateSprite("l", GO.ColorTransparent, new Vector3(-2.65f, -0.5f, 0f), 220, 950, true);
            GO.CreateSprite("d", GO.ColorTransparent, new Vector3(0f, -4f, 0f), 300, 200, true);
            //
            string count_ = Convert.ToString(count).PadLeft(3, '0');
            Ccount = new ACL();
            Ccount.C = new ACL { k = GO.CreateSprite("c0", LstCif[Convert.ToInt32(count_.Substring(2, 1))], new Vector3(2.1f, 4.4f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            Ccount.C = new ACL { k = GO.CreateSprite("c1", LstCif[Convert.ToInt32(count_.Substring(1, 1))], new Vector3(1.9f, 4.4f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            Ccount.C = new ACL { k = GO.CreateSprite("c2", LstCif[Convert.ToInt32(count_.Substring(0, 1))], new Vector3(1.7f, 4.4f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            // With max_count 100 the text is "100", so the units and tens sprites show 0 and the
            // hundreds sprite shows 1, on the row above the score.
            string max_count_ = Convert.ToString(max_count).PadLeft(3, '0');
            Cmax_count = new ACL();
            Cmax_count.C = new ACL { k = GO.CreateSprite("c0", LstCif[Convert.ToInt32(max_count_.Substring(2, 1))], new Vector3(2.1f, 4.75f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            Cmax_count.C = new ACL { k = GO.CreateSprite("c1", LstCif[Convert.ToInt32(max_count_.Substring(1, 1))], new Vector3(1.9f, 4.75f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            Cmax_count.C = new ACL { k = GO.CreateSprite("c2", LstCif[Convert.ToInt32(max_count_.Substring(0, 1))], new Vector3(1.7f, 4.75f, 0f), new Vector3(1.3f, 1.3f, 0f), false) };
            // Must run before the first gravity tick, because DownClstFig scans this list.
            CreateLstStepCenterPanel();

        }
        catch (System.Exception)
        {
            // Any failure during setup, including a missing camera, ends up here.
            GO.ONrepStart();
        }
    }

    private void Update()
    {
        try
        {
            // Counts down the 0.18 s lockout set by OnClick. A direction zone can act at most once
            // per lockout.
            if (CDelClick != null)
            {
                var fTime = (float)CDelClick.n;
                fTime = fTime - Time.deltaTime;
                if (fTime > 0)
                {
                    CDelClick.n = fTime;
                }
                else
                {
                    CDelClick = null;
                }
            }
            // [ УМЕНЬШЕНИЕ КНОПОК ]---------------------------------------------------
            if (CClick != null)
            {
                // After 0.3 s, puts back the scale OnClickSetScale saved in l, which ends the
                // pressed look and re-enables buttons.
                var fTime = (float)CClick.n;
                fTime = fTime - Time.deltaTime;
                if (fTime > 0)
                {
                    CClick.n = fTime;
                }
                else
                {
                    (CClick.k as GameObject).transform.localScale = (Vector3)CClick.l;
                    CClick = null;
                }
            }
            //-------------------------------------------------------------------------
            if (Input.touchCount > 0)
            {
                // Only the first touch is used, and only on the frame it begins. The mouse is
                // checked only when no touch is present.
                Touch t = Input.GetTouch(0);

                if (t.phase == TouchPhase.Began)
                {
                    RaycastHit hit;
                    // Needs 3D colliders on the sprites. A touch that hits nothing is ignored.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))
                    {
                        OnClick(hit.collider.gameObject);
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    OnClick(hit.collider.gameObject);
                }
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Up();
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                // The down key drops four steps, 4 × 0.2 = 0.8, which is two cells. Each call
                // still checks for landing, so the figure stops early if it lands.
                Down();
                Down();
                Down();
                Down();
            }            
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                Left();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                Right();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                Escape();
            }
            else if (Input.GetKeyDown(KeyCode.Q))
            {
                Quit();
            }
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {                
                Backspace();
            }
            else if (Input.GetKeyDown(KeyCode.Question))
            {                
                Question();
            }
            

            // Gravity: with speed 0.5, about half a second of frame time accumulates before each
            // one-step drop.
            if (!stop)
            { 
                delta = delta + Time.deltaTime;

                if (delta > speed)
                {
                    delta = 0f;
                    // The order matters here. Down may land the figure and null Cfig. CreateFig
                    // then spawns a new one, and Stop checks that new figure against the stack.
                    Down();

                    //----------------------------------------------------
                    CreateFig();
                    Stop();
                    ClearClstFig();
                    DownClstFig();
                    Win();
                    Speed();
                }
            }
        }
        catch
        {
            // Later exceptions are swallowed without a report, and the game keeps updating.
            if (!fErrorUpdate)
            {
                GO.ONrepUpdate();
                fErrorUpdate = true;
            }
        }
    }

    /// <summary>
    /// Sends a raycast hit to a move or action by the object's name. Names that match nothing are
    /// ignored.
    /// </summary>
    static void OnClick(GameObject goClick)
    {
        if (goClick.name == "r")
        {
            if (CDelClick == null)
            {
                // Starts the 0.18 s lockout that Update counts down before the next zone tap is
                // accepted.
                CDelClick = new ACL() { n = 0.18f };
                Right();
            }
        }
        else if (goClick.name == "l")
        {
            if (CDelClick == null)
            {
                CDelClick = new ACL() { n = 0.18f };
                Left();
            }
        }
        else if (goClick.name == "u")
        {
            if (CDelClick == null)
            {
                CDelClick = new ACL() { n = 0.18f };
                Up();
            }
        }
        else if (goClick.name == "d")
        {
            if (CDelClick == null)
            {
                CDelClick = new ACL() { n = 0.18f };
                Down();
                Down();
                Down();
                Down();
            }
        }
        else if (goClick.name == "backspace")
        {
            if (CClick == null)
            {
                // Shrinks the button and sets CClick before running the action. The button
                // branches are therefore ignored until Update restores the scale.
                OnClickSetScale(goClick);
                Backspace();
            }
        }
        else if (goClick.name == "question")
        {
            if (CClick == null)
            {
                OnClickSetScale(goClick);
                Question();
            }
        }
        else if (goClick.name == "refr")
        {
            if (CClick == null)
            {
                OnClickSetScale(goClick);
                Refr();
            }
        }
    }

    static void OnClickSetScale(GameObject goClick)
    {
        Vector3 v = goClick.transform.localScale;
        // A scale of 1.7 becomes about 1.31 on x and y. The saved vector v is what gets restored.
        goClick.transform.localScale = new Vector3(v.x / 1.3f, v.y / 1.3f, v.y);
        CClick = new ACL() { k = goClick, n = 0.3f, l = v };
    }

    /// <summary>
    /// Rotates the falling figure 90° counterclockwise, only if the rotated cells clear every
    /// landed figure and every rotated point stays inside the panel.
    /// </summary>
    static void Up()
    {
        if (stop) return;

        if (Cfig != null)
        {                      
            // [ CheckClstFig_rotate ]------------------------------
            if (!CheckClstFig_rotate()) return;
            // ---
            foreach (ACL c in Cfig.LstC)
            {
                // Each part list (centres and the four edge lists) is checked after rotation. One
                // point out of bounds cancels the whole rotation before anything changes.
                if (!CheckPanel(Transpose(c.l as List<Vector2>))) return;
            }
            //---------------------------------------------------------------
            foreach (ACL c in Cfig.LstC)
            {
                // After a counterclockwise turn the top edge faces left, so tags cycle u→l, l→d,
                // d→r, r→u. This keeps LstVector2 lookups by direction correct.
                if (c.t == "u") c.t = "l";
                else if (c.t == "d") c.t = "r";
                else if (c.t == "l") c.t = "d";
                else if (c.t == "r") c.t = "u";
                c.l = Transpose(c.l as List<Vector2>);
            }
            // Rotation angle accumulates without wrapping (90, 180, 270, 360…). ToHeap turns the
            // sprite back by this total.
            Cfig.n = (int)Cfig.n + 90;
            (Cfig.k as GameObject).transform.Rotate(new Vector3(0f, 0f, 1f), 90f); // +90

        }
    }

    /// <summary>
    /// Moves the falling figure one step down or lands it. Landing moves Cfig into CLstFig and
    /// clears Cfig, so the next tick spawns a new figure.
    /// </summary>
    static void Down()
    {
        if (stop) return;

        if (Cfig != null)
        {
            // Touching a landed figure from above lands the figure immediately, without moving it.
            if (!CheckClstFig_d())
            {
                CLstFig.C = Cfig; // Cfig -> CLstFig
                Cfig = null;
                return;
            }
            Vector3 pos = (Vector3)Cfig.l;
            // Moves only while the lowest bottom edge is above -4.6. For a figure at y 4.8 with
            // bottom offset -0.4, the edge sits at 4.4.
            if ((float)Math.Round(pos.y + BottomYfig(), 1) > minYpanel)
            {
                // Rounding to one decimal keeps positions on the 0.2 grid, so the exact ==
                // comparisons in the collision checks keep matching.
                pos.y = (float)Math.Round(pos.y - step, 1);
                Cfig.l = pos;
                (Cfig.k as GameObject).transform.position = pos;
            }
            else
            {
                CLstFig.C = Cfig; // Cfig -> CLstFig
                Cfig = null;
            }
        }

    }

    /// <summary>
    /// Moves one step left unless blocked by a landed figure or the left edge would pass -2.2.
    /// </summary>
    static void Left()
    {
        if (stop) return;

        if (Cfig != null)
        {
            if (!CheckClstFig_l()) return;

            Vector3 pos = (Vector3)Cfig.l;
            if ((float)Math.Round(pos.x + LeftXfig(), 1) > minXpanel)
            {
                pos.x = (float)Math.Round(pos.x - step, 1);
                Cfig.l = pos;
                (Cfig.k as GameObject).transform.position = pos;
            }

        }
    }

    /// <summary>
    /// Moves one step right unless blocked by a landed figure or the right edge would pass 2.2.
    /// </summary>
    static void Right()
    {
        if (stop) return;

        if (Cfig != null)
        {
            if (!CheckClstFig_r()) return;

            Vector3 pos = (Vector3)Cfig.l;
            if ((float)Math.Round(pos.x + RightXfig(), 1) < maxXpanel)
            {
                pos.x = (float)Math.Round(pos.x + step, 1);
                Cfig.l = pos;
                (Cfig.k as GameObject).transform.position = pos;
            }
        }
    }

    static void Escape()
    {
        Application.Quit();
    }

    static void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Opens a fixed web page in the browser and leaves game state unchanged.
    /// </summary>
    static void Backspace()
    {
        Application.OpenURL("https://gameportal.example/GP/GamePortal/index.html");
    }

    static void Question()
    {
        Application.OpenURL("https://gameportal.example/Pg/Index/PgF-PgFGP_TetrisAbout-GP");
    }

    /// <summary>
    /// Resets the game: parks the falling and landed figures back in the pool, resets count,
    /// redraws the limit digits, unpauses, and restores the starting speed.
    /// </summary>
    static void Refr()
    {
        if (Cfig != null)
        {
            ToHeap(Cfig);
            Cfig = null;
        }
        CLstFigToHeap();

        GO.OFFrepStart();
        GO.OFFrepUpdate();
        GO.OFFrepStop();
        GO.OFFwin();

        count = 0;
        // Redraws the limit, which Win may have raised by 10. The score digits are not redrawn
        // here and update on the next spawn.
        MaxCount();

        stop = false;
        delta = 0f;
        speed = 0.5f;
    }

    static float RightXfig()
    {
        return RightXfig(Cfig);
    }
    /// <summary>
    /// Largest x among the right-edge points, starting from 0, so the result is never negative. For
    /// the first shape it is 0.6.
    /// </summary>
    static float RightXfig(ACL Cf)
    {
        float fo = 0.0f;
        foreach (Vector2 v2xy in LstVector2("r", Cf))
        {
            if (v2xy.x > fo) fo = v2xy.x;
        }
        return fo;
    }

    static float LeftXfig()
    {
        return LeftXfig(Cfig);
    }
    /// <summary>
    /// Smallest x among the left-edge points, starting from 0, so the result is never positive.
    /// </summary>
    static float LeftXfig(ACL Cf)
    {
        float fn = 0.0f;
        foreach (Vector2 v2xy in LstVector2("l", Cf))
        {
            if (v2xy.x < fn) fn = v2xy.x;
        }
        return fn;
    }

    static float BottomYfig()
    {
        return BottomYfig(Cfig);
    }
    /// <summary>
    /// Lowest y among the bottom-edge points, starting from 0. Down adds it to the figure position
    /// to find the bottom edge.
    /// </summary>
    static float BottomYfig(ACL Cf)
    {
        float fn = 0.0f;
        foreach (Vector2 v2xy in LstVector2("d", Cf))
        {
            if (v2xy.y < fn) fn = v2xy.y;
        }
        return fn;
    }

    static float TopYfig()
    {
        return TopYfig(Cfig);
    }
    /// <summary>
    /// Highest y among the top-edge points, starting from 0. ClearClstFig uses it to tell when a
    /// landed figure has sunk entirely below the panel.
    /// </summary>
    static float TopYfig(ACL Cf)
    {
        float fo = 0.0f;
        foreach (Vector2 v2xy in LstVector2("u", Cf))
        {
            if (v2xy.y > fo) fo = v2xy.y;
        }
        return fo;
    }

    /// <summary>
    /// Checks offsets relative to the falling figure's position against the left, right and bottom
    /// bounds. There is no upper limit. Requires Cfig to be non-null.
    /// </summary>
    static bool CheckPanel(List<Vector2> LstV2)
    {
        Vector3 pos = (Vector3)Cfig.l;
        foreach (Vector2 v2 in LstV2)
        {
            if ((float)Math.Round(pos.x + v2.x, 1) < minXpanel) return false; // < -2.2f left
            if ((float)Math.Round(pos.x + v2.x, 1) > maxXpanel) return false; // > 2.2f right
            if ((float)Math.Round(pos.y + v2.y, 1) < minYpanel) return false; // -4.6f bottom
        }
        return true;
    }

    /// <summary>
    /// Compares the falling figure's bottom-edge points with each landed figure's top-edge points.
    /// A match at the same y, at the same x or 0.2 to either side, means the figure rests on it.
    /// </summary>
    static bool CheckClstFig_d()
    {
        // [PosFig_d]--------------------------------  
        List<Vector2> LstV2 = GetAbsPos((Vector3)Cfig.l, LstVector2("d", Cfig)); // GetAbs Pos Cfig
        foreach (ACL Cs in CLstFig.LstC)
        {
            // [PosStepCoord_d]----------------------  
            List<Vector2> LstT2 = GetAbsPos((Vector3)Cs.l, LstVector2("u", Cs)); // GetAbs Pos CLstFig
            foreach (Vector2 v2f in LstV2)
            {
                foreach (Vector2 v2s in LstT2)
                {
                    if ((v2f.x == v2s.x) & (v2f.y == v2s.y))
                    {
                        return false;
                    }
                    // The ±0.2 checks are needed because figures move sideways in half-cell steps.
                    // Edges offset by half a cell still overlap.
                    if (((float)Math.Round(v2f.x + step, 1) == v2s.x) & (v2f.y == v2s.y))
                    {
                        return false;
                    }
                    if (((float)Math.Round(v2f.x - step, 1) == v2s.x) & (v2f.y == v2s.y))
                    {
                        return false;
                    }
                }
            }
            // ----------------------
        }
        return true;
    }

    /// <summary>
    /// Compares the falling figure's left-edge points with each landed figure's right-edge points.
    /// They must share x, with y equal or 0.2 apart.
    /// </summary>
    static bool CheckClstFig_l()
    {
        // [PosFig_l]--------------------------------
        List<Vector2> LstV2 = GetAbsPos((Vector3)Cfig.l, LstVector2("l", Cfig)); // GetAbs Pos Cfig
        foreach (ACL Cs in CLstFig.LstC)
        {
            // [PosStepCoord_l]----------------------
            List<Vector2> LstT2 = GetAbsPos((Vector3)Cs.l, LstVector2("r", Cs)); // GetAbs Pos CLstFig   
            foreach (Vector2 v2f in LstV2)
            {
                foreach (Vector2 v2s in LstT2)
                {
                    if ((v2f.y == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                    if (((float)Math.Round(v2f.y + step, 1) == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                    if (((float)Math.Round(v2f.y - step, 1) == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                }
            }
            // ----------------------

        }
        return true;
    }

    /// <summary>
    /// Same test as CheckClstFig_l, but pairs the falling figure's right edge with each landed
    /// figure's left edge.
    /// </summary>
    static bool CheckClstFig_r()
    {
        // [PosFig_r]--------------------------------  
        List<Vector2> LstV2 = GetAbsPos((Vector3)Cfig.l, LstVector2("r", Cfig)); // GetAbs Pos Cfig
        foreach (ACL Cs in CLstFig.LstC)
        {
            // [PosStepCoord_r]----------------------
            List<Vector2> LstT2 = GetAbsPos((Vector3)Cs.l, LstVector2("l", Cs)); // GetAbs Pos CLstFig
            foreach (Vector2 v2f in LstV2)
            {
                foreach (Vector2 v2s in LstT2)
                {
                    if ((v2f.y == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                    if (((float)Math.Round(v2f.y + step, 1) == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                    if (((float)Math.Round(v2f.y - step, 1) == v2s.y) & (v2f.x == v2s.x))
                    {
                        return false;
                    }
                }
            }
            // ----------------------

        }
        return true;
    }

    /// <summary>
    /// Tests the rotated cell centres against landed cell centres, with both sides expanded to 3×3
    /// point groups. Any shared point blocks the rotation.
    /// </summary>
    static bool CheckClstFig_rotate()
    {
        // [PosFig_rotate]--------------------------------  
        List<Vector2> LstV2 = GetGroupAbsPos((Vector3)Cfig.l, Transpose(LstVector2("c", Cfig))); // GetAbs Pos Cfig
        foreach (ACL Cs in CLstFig.LstC)
        {
            // [PosStepCoord_rotate]----------------------
            List<Vector2> LstT2 = GetGroupAbsPos((Vector3)Cs.l, LstVector2("c", Cs)); // GetAbs Pos CLstFig
            foreach (Vector2 v2f in LstV2)
            {
                foreach (Vector2 v2s in LstT2)
                {
                    if ((v2f.x == v2s.x) & (v2f.y == v2s.y))
                    {
                        return false;
                    }
                }
            }
            // ----------------------
        }
        return true;
    }

    /// <summary>
    /// Same overlap test with the unrotated figure. Stop uses it to detect a figure that overlaps
    /// the stack.
    /// </summary>
    static bool CheckClstFig()
    {
        // [PosFig]--------------------------------  
        List<Vector2> LstV2 = GetGroupAbsPos((Vector3)Cfig.l, LstVector2("c", Cfig)); // GetAbs Pos Cfig
        foreach (ACL Cs in CLstFig.LstC)
        {
            // [PosStepCoord]----------------------
            List<Vector2> LstT2 = GetGroupAbsPos((Vector3)Cs.l, LstVector2("c", Cs)); // GetAbs Pos CLstFig
            foreach (Vector2 v2f in LstV2)
            {
                foreach (Vector2 v2s in LstT2)
                {
                    if ((v2f.x == v2s.x) & (v2f.y == v2s.y))
                    {
                        return false;
                    }
                }
            }
            // ----------------------
        }
        return true;
    }

    /// <summary>
    /// Returns the falling figure's four edge lists in the fixed order u, d, l, r.
    /// </summary>
    static List<List<Vector2>> GetLstGroupVector2()
    {
        List<List<Vector2>> Lst = new List<List<Vector2>>() { LstVector2("u", Cfig),
                                                              LstVector2("d", Cfig),
                                                              LstVector2("l", Cfig),
                                                              LstVector2("r", Cfig) };
        return Lst;
    }

    /// <summary>
    /// Turns offsets into absolute points rounded to one decimal, so later == comparisons are not
    /// thrown off by float sums such as 0.2 + 0.4.
    /// </summary>
    static List<Vector2> GetAbsPos(Vector3 pos, List<Vector2> LstV2)
    {
        List<Vector2> lstV2 = new List<Vector2>();
        foreach (Vector2 v2 in LstV2)
        {
            lstV2.Add(new Vector2((float)Math.Round(v2.x + pos.x, 1), (float)Math.Round(v2.y + pos.y, 1)));
        }
        return lstV2;
    }


    /// <summary>
    /// Expands each centre into nine points 0.1 apart. Centres 0.2 apart in both axes then share a
    /// point (for x, 0.0+0.1 = 0.2-0.1), while centres a full cell of 0.4 apart do not.
    /// </summary>
    static List<Vector2> GetGroupAbsPos(Vector3 pos, List<Vector2> LstV2)
    {
        List<Vector2> lstV2 = new List<Vector2>();
        foreach (Vector2 v2 in LstV2)
        {
            float m0 = (float)Math.Round(v2.x + pos.x, 1);
            float m1 = (float)Math.Round(v2.y + pos.y, 1);
            lstV2.Add(new Vector2(m0, m1));
            lstV2.Add(new Vector2(m0, (float)Math.Round(m1 + 0.1f, 1)));
            lstV2.Add(new Vector2(m0, (float)Math.Round(m1 - 0.1f, 1)));
            lstV2.Add(new Vector2((float)Math.Round(m0 + 0.1f, 1), m1));
            lstV2.Add(new Vector2((float)Math.Round(m0 - 0.1f, 1), m1));
            //
            lstV2.Add(new Vector2((float)Math.Round(m0 + 0.1f, 1), (float)Math.Round(m1 + 0.1f, 1)));
            lstV2.Add(new Vector2((float)Math.Round(m0 + 0.1f, 1), (float)Math.Round(m1 - 0.1f, 1)));
            lstV2.Add(new Vector2((float)Math.Round(m0 - 0.1f, 1), (float)Math.Round(m1 + 0.1f, 1)));
            lstV2.Add(new Vector2((float)Math.Round(m0 - 0.1f, 1), (float)Math.Round(m1 - 0.1f, 1)));
        }
        return lstV2;
    }

    /// <summary>
    /// Maps (x, y) to (-y, x), a 90° counterclockwise turn about the figure origin. For example,
    /// (0.4, -0.2) becomes (0.2, 0.4).
    /// </summary>
    public static List<Vector2> Transpose(List<Vector2> LstV2)
    {
        List<Vector2> lstV2 = new List<Vector2>();
        foreach (Vector2 v2 in LstV2)
        {
            lstV2.Add(new Vector2(-v2.y, v2.x));
        }
        return lstV2;
    }

    /// <summary>
    /// Increments the score and redraws it. With count 7 the text "007" puts 7 on the units sprite
    /// LstC[0] and 0 on LstC[1] and LstC[2].
    /// </summary>
    static void Count()
    {
        count += 1;
        string count_ = Convert.ToString(count).PadLeft(3, '0');
        GO.SetSprite(LstCif[Convert.ToInt32(count_.Substring(0, 1))], Ccount.LstC[2].k as GameObject);
        GO.SetSprite(LstCif[Convert.ToInt32(count_.Substring(1, 1))], Ccount.LstC[1].k as GameObject);
        GO.SetSprite(LstCif[Convert.ToInt32(count_.Substring(2, 1))], Ccount.LstC[0].k as GameObject);
    }

    /// <summary>
    /// Redraws the limit digits with the same digit-to-index layout as Count.
    /// </summary>
    static void MaxCount()
    {
        string max_count_ = Convert.ToString(max_count).PadLeft(3, '0');
        GO.SetSprite(LstCif[Convert.ToInt32(max_count_.Substring(0, 1))], Cmax_count.LstC[2].k as GameObject);
        GO.SetSprite(LstCif[Convert.ToInt32(max_count_.Substring(1, 1))], Cmax_count.LstC[1].k as GameObject);
        GO.SetSprite(LstCif[Convert.ToInt32(max_count_.Substring(2, 1))], Cmax_count.LstC[0].k as GameObject);
    }

    /// <summary>
    /// Spawns only when no figure is falling. The score counts spawned figures, not cleared rows.
    /// </summary>
    static void CreateFig()
    {
        if (Cfig == null)
        {
            // The upper bound of the integer Range is exclusive, so each of the four shapes can be
            // chosen.
            int nRandom = UnityEngine.Random.Range(1, 5); // 1...4
            if (nRandom == 1) CreateFig1();
            else if (nRandom == 2) CreateFig2();
            else if (nRandom == 3) CreateFig3();
            else if (nRandom == 4) CreateFig4();           
            Count();
        }
    }

    /// <summary>
    /// First shape: one cell centred above the middle of a row of three. Edge points lie on
    /// cell-side midpoints 0.2 from each centre.
    /// </summary>
    static void CreateFig1()
    {
        ACL C = new ACL();
        C.C = new ACL() { t = "c", l = new List<Vector2> { new Vector2(0f, 0.2f), new Vector2(-0.4f, -0.2f), new Vector2(0f, -0.2f), new Vector2(0.4f, -0.2f) } };
        C.C = new ACL() { t = "u", l = new List<Vector2> { new Vector2(-0.4f, 0f), new Vector2(0f, 0.4f), new Vector2(0.4f, 0f) } };
        C.C = new ACL() { t = "d", l = new List<Vector2> { new Vector2(-0.4f, -0.4f), new Vector2(0f, -0.4f), new Vector2(0.4f, -0.4f) } };
        C.C = new ACL() { t = "l", l = new List<Vector2> { new Vector2(-0.2f, 0.2f), new Vector2(-0.6f, -0.2f) } };
        C.C = new ACL() { t = "r", l = new List<Vector2> { new Vector2(0.2f, 0.2f), new Vector2(0.6f, -0.2f) } };
        Cfig = FromHeap("f1", C);

    }

    /// <summary>
    /// Second shape: a row of three with an extra cell above its left end.
    /// </summary>
    static void CreateFig2()
    {
        ACL C = new ACL();
        C.C = new ACL() { t = "c", l = new List<Vector2> { new Vector2(-0.4f, 0.2f), new Vector2(-0.4f, -0.2f), new Vector2(0f, -0.2f), new Vector2(0.4f, -0.2f) } };
        C.C = new ACL() { t = "u", l = new List<Vector2> { new Vector2(-0.4f, 0.4f), new Vector2(0f, 0f), new Vector2(0.4f, 0f) } };
        C.C = new ACL() { t = "d", l = new List<Vector2> { new Vector2(-0.4f, -0.4f), new Vector2(0f, -0.4f), new Vector2(0.4f, -0.4f) } };
        C.C = new ACL() { t = "l", l = new List<Vector2> { new Vector2(-0.6f, 0.2f), new Vector2(-0.6f, -0.2f) } };
        C.C = new ACL() { t = "r", l = new List<Vector2> { new Vector2(-0.2f, 0.2f), new Vector2(0.6f, -0.2f) } };
        Cfig = FromHeap("f2", C);
    }

    /// <summary>
    /// Third shape: a row of three with an extra cell above its right end.
    /// </summary>
    static void CreateFig3()
    {
        ACL C = new ACL();
        C.C = new ACL() { t = "c", l = new List<Vector2> { new Vector2(-0.4f, -0.2f), new Vector2(0f, -0.2f), new Vector2(0.4f, -0.2f), new Vector2(0.4f, 0.2f) } };
        C.C = new ACL() { t = "u", l = new List<Vector2> { new Vector2(-0.4f, 0f), new Vector2(0f, 0f), new Vector2(0.4f, 0.4f) } };
        C.C = new ACL() { t = "d", l = new List<Vector2> { new Vector2(-0.4f, -0.4f), new Vector2(0f, -0.4f), new Vector2(0.4f, -0.4f) } };
        C.C = new ACL() { t = "l", l = new List<Vector2> { new Vector2(-0.6f, -0.2f), new Vector2(0.2f, 0.2f) } };
        C.C = new ACL() { t = "r", l = new List<Vector2> { new Vector2(0.6f, 0.2f), new Vector2(0.6f, -0.2f) } };
        Cfig = FromHeap("f3", C);
    }

    /// <summary>
    /// Fourth shape: four cells in a vertical line, with a single top and bottom edge point and
    /// four points on each side.
    /// </summary>
    static void CreateFig4()
    {
        ACL C = new ACL();
        C.C = new ACL() { t = "c", l = new List<Vector2> { new Vector2(0f, 0.6f), new Vector2(0f, 0.2f), new Vector2(0f, -0.2f), new Vector2(0f, -0.6f) } };
        C.C = new ACL() { t = "u", l = new List<Vector2> { new Vector2(0f, 0.8f) } };
        C.C = new ACL() { t = "d", l = new List<Vector2> { new Vector2(0f, -0.8f) } };
        C.C = new ACL() { t = "l", l = new List<Vector2> { new Vector2(-0.2f, 0.6f), new Vector2(-0.2f, 0.2f), new Vector2(-0.2f, -0.2f), new Vector2(-0.2f, -0.6f) } };
        C.C = new ACL() { t = "r", l = new List<Vector2> { new Vector2(0.2f, 0.6f), new Vector2(0.2f, 0.2f), new Vector2(0.2f, -0.2f), new Vector2(0.2f, -0.6f) } };
        Cfig = FromHeap("f4", C);
    }

    /// <summary>
    /// Reuses a parked sprite of the same shape when one exists, otherwise creates a new sprite.
    /// Either way the result sits at the spawn point with rotation total 0 and takes Clst's part
    /// lists.
    /// </summary>
    static ACL FromHeap(string t, ACL Clst)
    {
        // Поиск свободного спрайта для фигур-------
        foreach (ACL Cf in CHeap.LstC)
        {
            Vector3 pos = (Vector3)Cf.l;
            // Parked figures are recognised only by x equal to 100, which ToHeap sets.
            if (pos.x == heapPosFig.x && Cf.t == t)
            {
                Cf.l = startPosFig;
                // Clears the old part lists before swapping in the new ones. ToHeap has already
                // emptied them.
                Cf.LstC.Clear();
                Cf.LstC = Clst.LstC;
                Cf.n = 0;
                (Cf.k as GameObject).transform.position = startPosFig;

                return Cf;
            }
        }

        // Генерация нового спрайта для фигуры------        
        string t_name = iFig.ToString();
        iFig += 1;
        ACL Cf_new = null;
        if (t == "f1")
        {
            Cf_new = new ACL()
            {
                text = t_name,
                t = t,
                n = 0,
                k = GO.CreateSprite(t_name, Res.f1, startPosFig, scaleFig, false),
                l = startPosFig,
                LstC = Clst.LstC
            };
        }
        else if (t == "f2")
        {
            Cf_new = new ACL()
            {
                text = t_name,
                t = t,
                n = 0,
                k = GO.CreateSprite(t_name, Res.f2, startPosFig, scaleFig, false),
                l = startPosFig,
                LstC = Clst.LstC
            };
        }
        else if (t == "f3")
        {
            Cf_new = new ACL()
            {
                text = t_name,
                t = t,
                n = 0,
                k = GO.CreateSprite(t_name, Res.f3, startPosFig, scaleFig, false),
                l = startPosFig,
                LstC = Clst.LstC
            };
        }
        else
        {
            Cf_new = new ACL()
            {
                text = t_name,
                t = t,
                n = 0,
                k = GO.CreateSprite(t_name, Res.f4, startPosFig, scaleFig, false),
                l = startPosFig,
                LstC = Clst.LstC
            };
        }
        CHeap.C = Cf_new;
        return Cf_new;
    }

    /// <summary>
    /// Parks a figure: finds the pooled entry with the same text, moves it to the parking spot, and
    /// turns the sprite back by its accumulated rotation so it is reused upright.
    /// </summary>
    static void ToHeap(ACL Cfig)
    {
        foreach (ACL Cf in CHeap.LstC)
        {
            if (Cfig.text == Cf.text)
            {
                Cf.LstC.Clear();
                Cf.l = heapPosFig;
                (Cf.k as GameObject).transform.position = heapPosFig;
                if ((int)Cfig.n > 0) // rotate
                {
                    (Cf.k as GameObject).transform.Rotate(new Vector3(0f, 0f, 1f), -(int)Cfig.n);
                }
                Cf.n = 0;
                break;
            }
        }
    }

    static void CLstFigToHeap()
    {
        // Each landed figure is parked, then the list is emptied. The list is not modified during
        // the loop, so the enumeration stays valid.
        foreach (ACL Cs in CLstFig.LstC)
        {
            ToHeap(Cs);
        }
        CLstFig.LstC.Clear();
    }

    /// <summary>
    /// Counts landed cell centres that sit exactly on a bottom-row cell centre. If all 11 are
    /// filled, every landed figure drops one cell (0.4).
    /// </summary>
    static void DownClstFig()
    {
        // [PosStepCoord]----------------    
        int i = 0;
        foreach (ACL Cs in CLstFig.LstC)
        {
            Vector3 pos = (Vector3)Cs.l;
            foreach (Vector2 v2 in LstVector2("c", Cs))
            {
                float fx = (float)Math.Round(v2.x + pos.x, 1);
                float fy = (float)Math.Round(v2.y + pos.y, 1);
                // Cells shifted by half a step, such as x -1.8, match no entry and do not count
                // toward a full row.
                foreach (Vector2 v2xy in LstStepCenterPanel)
                {
                    if ((fx == v2xy.x) & (fy == v2xy.y))
                    {
                        i += 1;
                    }
                }
            }
        }
        // ---------------------
        if (i == nPanelX)
        {
            foreach (ACL Cs in CLstFig.LstC)
            {
                Vector3 pos = (Vector3)Cs.l;               
                pos.y = (float)Math.Round(pos.y - 0.4f, 1);
                Cs.l = pos;
                (Cs.k as GameObject).transform.position = pos;
            }
        }
    }

    /// <summary>
    /// Parks the first landed figure whose top edge is below -4.6. For a top offset of 0.4 at y
    /// -5.2 the top edge is -4.8, so the figure is removed. At most one figure is removed per tick.
    /// </summary>
    static void ClearClstFig()
    {
        foreach (ACL ClstFig in CLstFig.LstC)
        {
            if ((float)Math.Round(TopYfig(ClstFig) + ((Vector3)ClstFig.l).y, 1) < minYpanel)
            {
                ToHeap(ClstFig);
                CLstFig.LstC.Remove(ClstFig);
                // Leaving the loop right after Remove is required. Continuing to enumerate a List
                // that was just changed would throw.
                break;
            }
        }
    }

    /// <summary>
    /// Returns the part list tagged with the given direction, or an empty list when none matches.
    /// The bound helpers then fall back to 0.
    /// </summary>
    static List<Vector2> LstVector2(string type, ACL C)
    {
        foreach (ACL Cpart in C.LstC)
        {
            if (Cpart.t == type)
            {
                return Cpart.l as List<Vector2>;
            }
        }
        return new List<Vector2>();
    }

    static void Stop()
    {
        // Assigns stop from the overlap test. A newly spawned figure overlapping the stack pauses
        // the game.
        if (stop = !CheckClstFig())
        {
            GO.ONrepStop();
        }
    }

    /// <summary>
    /// When the spawn count reaches the limit, the limit grows by 10 and play pauses. For example,
    /// at 100 the next target becomes 110 after Refr.
    /// </summary>
    static void Win()
    {
        if (count == max_count)
        {
            max_count += 10;
            GO.ONwin();
            stop = true;
        }
    }

    /// <summary>
    /// Sets the interval from the highest threshold passed. For example, count 35 exceeds 30 but
    /// not 40, giving 0.35 s. At 10 or below the current value is kept.
    /// </summary>
    static void Speed()
    {
        if (count > level9) speed = 0.1f;
        else if (count > level8) speed = 0.12f;
        else if (count > level7) speed = 0.16f;
        else if (count > level6) speed = 0.2f;
        else if (count > level5) speed = 0.25f;
        else if (count > level4) speed = 0.3f;
        else if (count > level3) speed = 0.35f;
        else if (count > level2) speed = 0.4f;
        else if (count > level1) speed = 0.45f;
    }

    /// <summary>
    /// Builds the bottom row centres at y -4.4, with x running from -2.0 up to 2.0 in 0.4 steps,
    /// which gives 11 entries to match nPanelX.
    /// </summary>
    static void CreateLstStepCenterPanel()
    {
        float fy = (float)Math.Round(minYpanel + 0.2f, 1);
        for (float fx = (float)Math.Round(minXpanel + 0.2f, 1); fx < maxXpanel; fx = (float)Math.Round(fx + 0.4f, 1))
        {
            LstStepCenterPanel.Add(new Vector2(fx, fy));
        }
    }

    /// <summary>
    /// Places the scene camera at z -10 in orthographic mode with a solid background. The exception
    /// it throws is caught by Start.
    /// </summary>
    void InitCamera()
    {
        GameObject goCamera = GameObject.Find("Main Camera");
        if (goCamera == null)
        {
            throw new System.Exception("Camera is absent");
        }
        goCamera.isStatic = true;
        goCamera.transform.position = beginCamera;
        Camera cameraComponent = goCamera.GetComponent<Camera>();
        cameraComponent.orthographic = true;
        cameraComponent.clearFlags = CameraClearFlags.SolidColor;
        cameraComponent.backgroundColor = GO.Color_bg1;
    }
}
