/*
 * Runs a swipe rhythm game in two modes, together with its menu, scoring, level unlocks, ads,
 * analytics and push-notification rewards. In "hero" mode, a coroutine spawns arrow objects at
 * goPos0, and Update moves them toward goPos2. A swipe near goPos1 in the arrow's direction scores
 * points, while a wrong, early or late swipe, or an arrow reaching goPos2, costs a life. In "free"
 * mode no arrows spawn, and a 20-second timer ends the session. Both modes share the saved points
 * total and the PointsWorker coroutine, which turns points into levels and unlocks. StartGame,
 * StartFree, GameOver and GameOverFree each stop every coroutine before starting the ones they
 * need, and Update reads the static gameType and isGameOver flags they set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DanceController : MonoBehaviour
{
    /// <summary>
    /// Supplies the texture lists that DefineReward unlocks by name, and is refreshed through
    /// RefreshRoom at each start.
    /// </summary>
    public Move moveScript;
    /// <summary>
    /// One arrow on screen: its object, its direction, its movement state and its hit flags.
    /// currentRawLerpToNumber is 2 while the arrow heads for goPos2 and 3 while it leaves toward
    /// goPos3, where it is destroyed. The values 0 and 1 leave it still, and 1 is the default of a
    /// new instance such as the initial nearestRaw.
    /// </summary>
    private class RawWithParam
    {
        public GameObject goRaw;
        public RawDirrection rawDirection;
        public int currentRawLerpToNumber = 1;
        /// <summary>
        /// Marks the arrow the player should swipe next; Update tints it green.
        /// </summary>
        public bool isThisNextAction = false;
        /// <summary>
        /// Set on a correct swipe; done arrows are skipped when the next target is chosen, even
        /// while they are still flying out.
        /// </summary>
        public bool isThisActionIsDone = false;
        /// <summary>
        /// Spawn sequence number, used only to name the object.
        /// </summary>
        public int number;

        /// <summary>
        /// Turns the arrow passed as the argument, not the instance it is called on, so callers
        /// pass the arrow itself. Angles are about z, counterclockwise from right: right 0, up 90,
        /// left 180, down 270, with diagonals halfway between, for example left_up at 135.
        /// </summary>
        public void RotateRaw(RawWithParam _rp)
        {
            switch (_rp.rawDirection)
            {
                case RawDirrection.left:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                case RawDirrection.right:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                case RawDirrection.up:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                case RawDirrection.down:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 270);
                    break;
                case RawDirrection.left_up:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 135);
                    break;
                case RawDirrection.left_down:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 225);
                    break;
                case RawDirrection.right_up:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 45);
                    break;
                case RawDirrection.right_down:
                    _rp.goRaw.transform.localEulerAngles = new Vector3(0, 0, 315);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Live arrows in spawn order. Update and GameOverCo remove an entry only while iterating, and
    /// then leave the loop at once, since a List throws on the next step of a foreach after it
    /// changes.
    /// </summary>
    private List<RawWithParam> list_Raws = new List<RawWithParam>();
    /// <summary>
    /// Cumulative point thresholds by level: from level L, the player moves up once points exceed
    /// entry L+1. With thresholds 0, 100, 300, a player at level 0 reaches level 1 at 101 points.
    /// The last index is the max level.
    /// </summary>
    public List<int> list_LevelPointsTarget = new List<int>();
    /// <summary>
    /// Spawn point of every arrow.
    /// </summary>
    public GameObject goPos0;
    /// <summary>
    /// Hit point: swipe timing and the choice of the next target are both measured as a distance to
    /// it.
    /// </summary>
    public GameObject goPos1;
    /// <summary>
    /// Miss point: an arrow reaching it costs a life.
    /// </summary>
    public GameObject goPos2;
    /// <summary>
    /// Exit point where leaving arrows are destroyed.
    /// </summary>
    public GameObject goPos3;
    public GameObject goRawsParent;
    public GameObject goRawSource;
    public Animator animatorGirl;
    /// <summary>
    /// Units per second toward goPos2; arrows leave at twice this speed, and at six times it after
    /// a game over.
    /// </summary>
    public float speedMove;
    /// <summary>
    /// Radius around goPos1 within which a swipe is judged. It also bounds the reward, because
    /// points fall by maxPointReward per unit of distance.
    /// </summary>
    public float allowedDistanceForRightSwipe;
    /// <summary>
    /// Remaining lives, reset to 5 by StartGame; MinusLife uses it, minus one, as the index of the
    /// life icon to animate.
    /// </summary>
    public int lifes;
    public List<GameObject> list_Lifes = new List<GameObject>();
    /// <summary>
    /// Reward for a swipe made exactly on goPos1.
    /// </summary>
    public int maxPointReward;
    /// <summary>
    /// Threshold on each component of the normalized swipe vector: a component above it counts as
    /// movement on that axis. Above about 0.707 no diagonal can be detected, because a unit vector
    /// cannot exceed that value on both axes at once.
    /// </summary>
    public float mrDisr;
    public Text textCurrentLevel;
    public Scrollbar scrollbarLevel;
    public GameObject UI_ActionPanel;
    public GameObject goLevelUP;
    public GameObject goYouLoose;
    public GameObject goLevelBar;
    public GameObject goLife;
    public GameObject goMenu;
    public Text textScore;
    /// <summary>
    /// Seconds left in free mode, set to 20 by StartFree.
    /// </summary>
    private float timerFree;
    private int level;
    /// <summary>
    /// Points between the current and next level thresholds; it is the divisor of the level bar.
    /// </summary>
    private int nextRANGELevelWillBeOver;
    private int poinsLeftToNextLevel;
    /// <summary>
    /// "hero" or "free" while a mode runs; GameOver and GameOverFree set it to empty, which Update
    /// treats as the menu.
    /// </summary>
    public static string gameType = null;

    public GameObject goSuccess;
    public GameObject goTooLate;
    public GameObject goPerfect;
    public GameObject goTooEarly;
    public GameObject goWrongClick;
    public GameObject goCool;
    public GameObject goBest;
    public GameObject goBallUnl;
    public GameObject goDecorationUnl;
    public GameObject FloorUnl;
    public GameObject RoomUnl;
    public GameObject SoundUnl;
    public GameObject goTutorial;
    public GameObject goDancer;
    public GameObject goDefaultPlayerPoint;

    /// <summary>
    /// Running spawn counter; it is never reset, so arrow names keep growing across games.
    /// </summary>
    private int number = 0;
    private int points;
    /// <summary>
    /// Current target arrow. Until StartGame puts the first arrow here it has no object, so
    /// SwipeDone and DefineNextAction must not run before that.
    /// </summary>
    private RawWithParam nearestRaw = new RawWithParam();
    /// <summary>
    /// True in the menu and after a hero game over; Update moves arrows and reads swipes only while
    /// it is false.
    /// </summary>
    public static bool isGameOver = true;
    /// <summary>
    /// Gates the free-mode countdown in Update.
    /// </summary>
    private bool isGameoverFree = true;
    private enum RawDirrection
    {
        left,
        right,
        up,
        down,
        left_up,
        left_down,
        right_up,
        right_down
    }
    private bool isMaxLevelReached = false;
    private AdmobManager admobManager;
    private GoogleAnalyticsV4 componentAnalitycs;

    /// <summary>
    /// Looks up the ad and analytics components in the scene, shows the menu, opens the analytics
    /// session and registers for notifications. Both lookups must succeed, because later calls use
    /// the results without checks.
    /// </summary>
    void Start()
    {
        admobManager = FindObjectOfType<AdmobManager>();
        componentAnalitycs = FindObjectOfType<GoogleAnalyticsV4>();
        goMenu.GetComponent<Animator>().Play("Menu_Show");
        componentAnalitycs.StartSession();
        componentAnalitycs.LogEvent(new EventHitBuilder()
                                .SetEventCategory("Game Started")
                                .SetEventAction("Start"));
        componentAnalitycs.LogScreen("Menu");
        InitNotification();
    }
    /// <summary>
    /// Set when an arrow is removed mid-loop, so the Update loop breaks before the list enumerator
    /// advances.
    /// </summary>
    private bool endForeach = false;
    /// <summary>
    /// Adds a non-target arrow every 2 or 3 seconds until StopAllCoroutines ends the loop.
    /// Random.Range with int arguments excludes the maximum, so 4 never occurs. The target flag is
    /// left to DefineNextAction.
    /// </summary>
    IEnumerator Spawn()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2, 4));
            PutRaw(false, number++);
        }
    }
    #region swipe
    /// <summary>
    /// Blocks a second swipe until a touch ends, so one gesture gives one SwipeDone.
    /// </summary>
    private bool isTouched = false;
    private Vector2 touchDPos;
    #endregion
    /// <summary>
    /// Set by OnTriggerEnter when the dancer touches this object's trigger; Update then walks the
    /// dancer back to goDefaultPlayerPoint.
    /// </summary>
    private bool isNeedMooveBackPlayer = false;
    /// <summary>
    /// Every frame, runs in order: the free timer, hero arrow movement and swipe reading, the debug
    /// keys, the dancer's return walk and the Escape key.
    /// </summary>
    void Update()
    {
        if (gameType == "free")
        {
            if (!isGameoverFree)
            {
                // The label shows the seconds truncated, so 19.9 reads 19; the session ends as
                // soon as the timer drops below zero.
                goTextTimer.GetComponent<Text>().text = ((int)timerFree).ToString();
                timerFree = timerFree - Time.deltaTime;
                if (timerFree < 0)
                {
                    GameOverFree();
                }
            }


        }


        if (!isGameOver)
        {
            // Re-picks the target each frame, because arrows move and may have left the list.
            DefineNextAction(false);

            #region moveRaws
            foreach (RawWithParam rp in list_Raws)
            {
                #region setActive
                // Only the target is green; every other arrow, done ones included, is drawn white.
                if (rp.isThisNextAction)
                {
                    rp.goRaw.GetComponent<SpriteRenderer>().color = new Color(0, 255, 0);
                }
                else
                {
                    rp.goRaw.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255);
                }
                #endregion


                switch (rp.currentRawLerpToNumber)
                {
                    case 0:
                        break;
                    case 1:
                        break;
                    //to 2 pos
                    case 2:
                        // Moves at most speedMove times the frame time. Within 0.1 units of goPos2
                        // the arrow counts as missed: it turns to leave, shows the late text and
                        // costs a life. This happens once, because the state changes.
                        rp.goRaw.transform.position = Vector3.MoveTowards(rp.goRaw.transform.position, goPos2.transform.position, Time.deltaTime * speedMove);
                        if (Vector3.Distance(rp.goRaw.transform.position, goPos2.transform.position) < 0.1f)
                        {
                            rp.currentRawLerpToNumber = 3;
                            UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_BAD");
                            goTooLate.SetActive(true);
                            MinusLife();
                        }
                        break;
                    case 3:
                        // Leaving arrows, hit or missed, move at double speed and are destroyed
                        // near goPos3.
                        rp.goRaw.transform.position = Vector3.MoveTowards(rp.goRaw.transform.position, goPos3.transform.position, Time.deltaTime * 2 * speedMove);
                        if (Vector3.Distance(rp.goRaw.transform.position, goPos3.transform.position) < 0.1f)
                        {
                            Destroy(rp.goRaw);
                            list_Raws.Remove(rp);

                            // Breaks the loop after the Remove above; the remaining arrows resume
                            // moving on the next frame.
                            endForeach = true;
                        }
                        break;
                    default:
                        break;
                }
                if (endForeach)
                {
                    endForeach = false;
                    break;
                }
            }
            #endregion
            #region Input
            // Only the first touch is read, and only in the frame it begins. Its delta is
            // normalized, so mrDisr compares direction rather than length.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began && !isTouched)
                {
                    isTouched = true;
                    touchDPos = Input.GetTouch(0).deltaPosition;
                    touchDPos.Normalize();
                    // The eight tests are mutually exclusive: a diagonal needs both components
                    // above mrDisr, and a straight swipe needs the other component below it. With
                    // mrDisr 0.3, a delta of (0.8, 0.6) is right_up, (0.95, -0.31) is right_down
                    // and (1, 0) is right. A component exactly equal to mrDisr, or a zero delta,
                    // matches none, and the touch is ignored.
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.x > 0 && touchDPos.y > 0)
                    {
                        SwipeDone(RawDirrection.right_up);
                    }
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.x > 0 && touchDPos.y < 0)
                    {
                        SwipeDone(RawDirrection.right_down);
                    }
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.x < 0 && touchDPos.y > 0)
                    {
                        SwipeDone(RawDirrection.left_up);
                    }
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.x < 0 && touchDPos.y < 0)
                    {
                        SwipeDone(RawDirrection.left_down);
                    }
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) < mrDisr && touchDPos.x > 0)
                    {
                        SwipeDone(RawDirrection.right);
                    }
                    if (Mathf.Abs(touchDPos.x) > mrDisr && Mathf.Abs(touchDPos.y) < mrDisr && touchDPos.x < 0)
                    {
                        SwipeDone(RawDirrection.left);
                    }
                    if (Mathf.Abs(touchDPos.x) < mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.y > 0)
                    {
                        SwipeDone(RawDirrection.up);
                    }
                    if (Mathf.Abs(touchDPos.x) < mrDisr && Mathf.Abs(touchDPos.y) > mrDisr && touchDPos.y < 0)
                    {
                        SwipeDone(RawDirrection.down);
                    }
                }
            }
            // Any ended touch re-arms swipe reading.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    isTouched = false;
                }
            }
            #endregion
        }
        #region PC Input
        // Debug keys, read in every state: A and S add points, and D wipes all saved data,
        // including points, level, unlocks and tutorial counters.
        if (Input.GetKeyDown(KeyCode.A))
        {
            points += 777;
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            points += 12111;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            PlayerPrefs.DeleteAll();
        }
        #endregion

        if (isNeedMooveBackPlayer)
        {
            Debug.Log("tyanet");
            // Walks the dancer at 2 units per second, stops within 0.5 units, and then clears the
            // flag by toggling it.
            goDancer.transform.position = Vector3.MoveTowards(goDancer.transform.position, goDefaultPlayerPoint.transform.position, Time.deltaTime*2);
            if (Vector3.Distance(goDancer.transform.position, goDefaultPlayerPoint.transform.position)<0.5f)
            {
                isNeedMooveBackPlayer = !isNeedMooveBackPlayer;
            }
            
        }

        #region back Action
        // Escape ends the running mode and returns to the menu, or quits the app when in the menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (gameType == "hero")
            {
                GameOver();
            }
            else if (gameType == "free")
            {
                GameOverFree();
            }
            else
            {
                Application.Quit();
            }
        }
        #endregion
    }

    #region DefineNextAction
    /// <summary>
    /// Chooses nearestRaw as the not-yet-hit arrow closest to goPos1, measured as plain distance,
    /// so an arrow already past goPos1 can stay the target. With true, used right after a hit, it
    /// seeds from the last undone arrow and then keeps any nearer undone one. With false, used
    /// every frame, it switches only when an undone arrow is nearer than the target or the target
    /// has left the list, and it clears every flag before setting the new one.
    /// </summary>
    private void DefineNextAction(bool _isNeedTakeAny)
    {
        if (_isNeedTakeAny)
        {
            // If every arrow is done, this loop leaves nearestRaw as it was.
            foreach (RawWithParam rp in list_Raws)//Define any
            {
                if (!rp.isThisActionIsDone)
                {
                    nearestRaw = rp;
                }
            }
            foreach (RawWithParam rp in list_Raws)//Replace nearest
            {
                if (Vector3.Distance(nearestRaw.goRaw.transform.position, goPos1.transform.position) > Vector3.Distance(rp.goRaw.transform.position, goPos1.transform.position))
                {
                    if (!rp.isThisActionIsDone)
                    {
                        nearestRaw = rp;
                        nearestRaw.isThisNextAction = true;
                    }
                }
            }
            // The seed is the target too when no raw is nearer, unless every raw is done.
            nearestRaw.isThisNextAction = !nearestRaw.isThisActionIsDone;
        }
        else
        {
            // Contains is tested first, so the || skips reading the transform of a removed arrow
            // whose object has been destroyed.
            foreach (RawWithParam rp in list_Raws)
            {
                // A nearest raw that has flown out and been destroyed gives way to any raw.
                if (!list_Raws.Contains(nearestRaw) || Vector3.Distance(nearestRaw.goRaw.transform.position, goPos1.transform.position) > Vector3.Distance(rp.goRaw.transform.position, goPos1.transform.position))
                {
                    if (!rp.isThisActionIsDone)
                    {
                        foreach (RawWithParam rw in list_Raws)
                        {
                            rw.isThisNextAction = false;
                        }
                        nearestRaw = rp;
                        nearestRaw.isThisNextAction = true;
                    }
                }
            }
        }
    }
    #endregion
    #region Putraw
    /// <summary>
    /// Creates an arrow at goPos0 heading for goPos2, with one of the eight directions chosen
    /// uniformly (the int Random.Range excludes the count, 8), and rotates it to match. It names
    /// the arrow with its number, parents it under goRawsParent and adds it to list_Raws. The
    /// returned arrow lets StartGame make the first one the target.
    /// </summary>
    private RawWithParam PutRaw(bool _isThisNextAction, int _number)
    {
        RawWithParam rp = new RawWithParam();
        rp.goRaw = Instantiate(goRawSource, goPos0.transform.position, Quaternion.identity) as GameObject;
        rp.currentRawLerpToNumber = 2;
        rp.rawDirection = (RawDirrection)Random.Range(0, System.Enum.GetValues(typeof(RawDirrection)).Length);
        rp.RotateRaw(rp);
        rp.isThisNextAction = _isThisNextAction;
        rp.number = _number;
        rp.goRaw.name = goRawSource.name + "_" + _number;
        rp.goRaw.transform.parent = goRawsParent.transform;
        list_Raws.Add(rp);
        return rp;
    }
    #endregion
    #region Swipe
    /// <summary>
    /// Judges a swipe against the target by its distance d to goPos1. Beyond
    /// allowedDistanceForRightSwipe, the swipe is too early if the arrow is still left of goPos1
    /// and too late if it is right of it; both cost a life and return before the dancer animates.
    /// Inside the radius, a matching direction scores and a wrong one costs a life, and either way
    /// the dancer plays the swiped move. A d exactly equal to the radius, or beyond it at the same
    /// x as goPos1, does nothing.
    /// </summary>
    private void SwipeDone(RawDirrection _rd)
    {
        // Vibrates on every swipe, whatever the outcome.
        Handheld.Vibrate();
        float nearestRawToPos1 = Vector3.Distance(nearestRaw.goRaw.transform.position, goPos1.transform.position);
        if (nearestRawToPos1 > allowedDistanceForRightSwipe)
        {
            if (nearestRaw.goRaw.transform.position.x < goPos1.transform.position.x)
            {
                goTooEarly.SetActive(true);
                goTooEarly.GetComponent<Animator>().Play("Table_text");
                UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_BAD");
                MinusLife();
                return;
            }
        }
        if (nearestRawToPos1 > allowedDistanceForRightSwipe)
        {
            if (nearestRaw.goRaw.transform.position.x > goPos1.transform.position.x)
            {
                goTooLate.SetActive(true);
                goTooLate.GetComponent<Animator>().Play("Table_text");
                UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_BAD");
                MinusLife();
                return;
            }
        }
        if (nearestRawToPos1 < allowedDistanceForRightSwipe)
        {
            if (_rd == nearestRaw.rawDirection)
            {
                // The reward falls by maxPointReward per unit of distance. With maxPointReward
                // 100, d 0.25 gives 75 (perfect, 60 or more), d 0.5 gives 50 (cool, 30 to under
                // 60) and d 0.8 gives 20 (success, under 30).
                int temPoints = (int)(maxPointReward - maxPointReward * nearestRawToPos1);
                points += temPoints;
                // The total is saved after each hit, so it carries over into the next game.
                PlayerPrefs.SetInt("points", points);
                PlayerPrefs.Save();
                Debug.Log("RIGHT!!!");
                UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_GOOD");
                if (temPoints < maxPointReward * 0.3f)
                {
                    goSuccess.SetActive(true);
                    goSuccess.GetComponent<Animator>().Play("Table_text");
                }
                else if (temPoints >= maxPointReward * 0.3f && temPoints < maxPointReward * 0.6f)
                {
                    goCool.SetActive(true);
                    goCool.GetComponent<Animator>().Play("Table_text");
                }
                else
                {
                    goPerfect.SetActive(true);
                    goPerfect.GetComponent<Animator>().Play("Table_text");
                }
                // The hit arrow is marked done before DefineNextAction so it cannot be chosen
                // again; state 3 sends it to goPos3, where Update destroys it.
                nearestRaw.isThisActionIsDone = true;// destroy does not work very well
                nearestRaw.isThisNextAction = false;
                nearestRaw.currentRawLerpToNumber = 3;
                DefineNextAction(true);
                if (goTutorial.activeInHierarchy)
                {
                    goTutorial.GetComponent<Animator>().Play("Tutorial_hide");
                }
            }
            else
            {
                goWrongClick.SetActive(true);
                goWrongClick.GetComponent<Animator>().Play("Table_text");
                UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_BAD");
                Debug.Log("WRONG!!");

                MinusLife();
            }
            // Animator state 1 to 8 follows the enum order of the swiped direction; GameOver and
            // StartFree reset it to 0.
            switch (_rd)
            {
                case RawDirrection.left:
                    animatorGirl.SetInteger("state", 1);
                    break;
                case RawDirrection.right:
                    animatorGirl.SetInteger("state", 2);
                    break;
                case RawDirrection.up:
                    animatorGirl.SetInteger("state", 3);
                    break;
                case RawDirrection.down:
                    animatorGirl.SetInteger("state", 4);
                    break;
                case RawDirrection.left_up:
                    animatorGirl.SetInteger("state", 5);
                    break;
                case RawDirrection.left_down:
                    animatorGirl.SetInteger("state", 6);
                    break;
                case RawDirrection.right_up:
                    animatorGirl.SetInteger("state", 7);
                    break;
                case RawDirrection.right_down:
                    animatorGirl.SetInteger("state", 8);
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
    #region Points
    /// <summary>
    /// Loads the saved level and, below the last index of list_LevelPointsTarget, the size of its
    /// next range: with thresholds 0, 100, 300 and level 0, the range is 100. It must run before
    /// PointsWorker starts, because StartCoroutine runs that loop up to its first yield at once.
    /// </summary>
    private void StartPointsWorker()
    {
        level = PlayerPrefs.GetInt("level");
        if (level < (list_LevelPointsTarget.Count - 1))
        {
            nextRANGELevelWillBeOver = list_LevelPointsTarget[level + 1] - list_LevelPointsTarget[level];
        }
        else
        {
            isMaxLevelReached = true;
            // PointsWorker refreshes the level text only below max level.
            textCurrentLevel.text = level.ToString();
        }
    }
    /// <summary>
    /// Every 0.1 seconds, updates the level bar, level text and score text, and raises the level by
    /// at most one per pass, so a large gain climbs one level per tick. Below max level, the bar
    /// shows the share of the range still to earn: thresholds 0, 100, 300, level 0 and 40 points
    /// give 60 left and a value of 0.6.
    /// </summary>
    IEnumerator PointsWorker()
    {
        while (true)
        {
            if (!isMaxLevelReached)
            {

                poinsLeftToNextLevel = list_LevelPointsTarget[level + 1] - points;
                scrollbarLevel.value = (float)poinsLeftToNextLevel / nextRANGELevelWillBeOver;
                textCurrentLevel.text = level.ToString();
                // The comparison is strictly greater: at exactly 100 points the level stays 0,
                // while 101 moves to level 1, whose range becomes 300 minus 100, that is 200.
                if (points > list_LevelPointsTarget[level + 1])
                {
                    level++;
                    Debug.Log("NEW LEVEL REACHED");
                    // Turning the banner off and on enables it afresh, even when it is still
                    // showing from the last level up.
                    goLevelUP.SetActive(false);
                    goLevelUP.SetActive(true);
                    if (level < (list_LevelPointsTarget.Count - 1))
                    {
                        nextRANGELevelWillBeOver = list_LevelPointsTarget[level + 1] - list_LevelPointsTarget[level];
                        PlayerPrefs.SetInt("level", level);
                        PlayerPrefs.Save();
                        // Rewards are granted only for levels below the last index; reaching the
                        // max level logs an analytics event instead.
                        DefineReward();
                    }
                    else
                    {
                        isMaxLevelReached = true;
                        PlayerPrefs.SetInt("level", level);
                        PlayerPrefs.Save();
                        Debug.Log("MAXLEVEL");
                        componentAnalitycs.LogEvent(new EventHitBuilder()
                                                .SetEventCategory("Level")
                                                .SetEventAction("MAX LEVEL"));
                    }
                    // Logs the new level number on every level up, including the max level.
                    componentAnalitycs.LogEvent(new EventHitBuilder()
                                                .SetEventCategory("Level")
                                                .SetEventAction(level.ToString()));
                }
            }
            textScore.text = "Score: " + points;
            yield return new WaitForSeconds(0.1f);
        }
    }
    #endregion
    #region MinusLife
    /// <summary>
    /// Plays the loss animation on the icon list_Lifes[lifes - 1] and then decrements lifes; losing
    /// the last life, at 1, also calls GameOver. At 0 or below only the counter falls, and counts
    /// above 5 play nothing. list_Lifes needs at least five entries.
    /// </summary>
    private void MinusLife()
    {
        switch (lifes)
        {
            case 0:
                break;
            case 1:
                list_Lifes[0].GetComponent<Animator>().Play("ArrowLifeMinus");
                GameOver();
                break;
            case 2:
                list_Lifes[1].GetComponent<Animator>().Play("ArrowLifeMinus");
                break;
            case 3:
                list_Lifes[2].GetComponent<Animator>().Play("ArrowLifeMinus");
                break;
            case 4:
                list_Lifes[3].GetComponent<Animator>().Play("ArrowLifeMinus");
                break;
            case 5:
                list_Lifes[4].GetComponent<Animator>().Play("ArrowLifeMinus");
                break;
            default:
                break;
        }
        lifes--;
    }
    #endregion
    /// <summary>
    /// Ends a hero game. It clears gameType, sets isGameOver so Update stops moving arrows and
    /// reading swipes, and stops every coroutine, including Spawn and PointsWorker. It then hands
    /// the remaining arrows to GameOverCo, which is started after StopAllCoroutines so it keeps
    /// running. It may run from inside Update's arrow loop via MinusLife, where it changes only
    /// arrow states, not the list.
    /// </summary>
    private void GameOver()
    {
        animatorGirl.SetInteger("state", 0);
        animatorGirl.Play("Full_anim");
        gameType = string.Empty;
        goYouLoose.SetActive(true);
        isGameOver = true;
        goLevelBar.GetComponent<Animator>().Play("Lvl_Bar_Hide");
        StopAllCoroutines();
        UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_Hide");
        foreach (RawWithParam rw in list_Raws)
        {
            rw.currentRawLerpToNumber = 3;
            rw.goRaw.GetComponent<Animator>().Play("RawSource_Hide");
        }
        StartCoroutine(GameOverCo());
        if (goTutorial.activeInHierarchy)
        {
            goTutorial.GetComponent<Animator>().Play("Tutorial_hide");
        }
        ShowADS();
    }
    /// <summary>
    /// Flies the arrows to goPos3 at six times speedMove and destroys each on arrival, removing at
    /// most one per frame because the loop breaks after a Remove. It never ends by itself; the next
    /// StopAllCoroutines in StartGame, StartFree or GameOverFree stops it.
    /// </summary>
    IEnumerator GameOverCo()
    {
        Debug.Log("cor");
        while (true)
        {
            foreach (RawWithParam rw in list_Raws)
            {
                rw.goRaw.transform.position = Vector3.MoveTowards(rw.goRaw.transform.position, goPos3.transform.position, Time.deltaTime * 6 * speedMove);
                if (Vector3.Distance(rw.goRaw.transform.position, goPos3.transform.position) < 0.1f)
                {
                    Destroy(rw.goRaw);
                    list_Raws.Remove(rw);
                    endForeach = true;
                    break;
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// Starts hero mode from the menu or the loss screen: clears leftover arrows, resets lives,
    /// loads the saved points, makes the first arrow the target, and starts Spawn and PointsWorker.
    /// gameType is set first because Tutorial branches on it.
    /// </summary>
    public void StartGame()
    {
        gameType = "hero";
        goYouLoose.SetActive(false);
        goLife.SetActive(true);
        goLevelBar.GetComponent<Animator>().Play("Lvl_Bar_Show");
        goMenu.SetActive(true);
        goMenu.GetComponent<Animator>().Play("Menu_Hide");
        StopAllCoroutines();
        // Raws still flying out of the last run are destroyed, as GameOverCo no longer runs.
        foreach (RawWithParam rw in list_Raws)
        {
            Destroy(rw.goRaw);
        }
        list_Raws.Clear();
        // Flips the flag from its game-over value, true, to false, which lets Update run the
        // arrows.
        isGameOver = !isGameOver;
        UI_ActionPanel.SetActive(true);
        UI_ActionPanel.GetComponent<Animator>().Play("UI_Action_Show");
        lifes = 5;
        foreach (GameObject go in list_Lifes)
        {
            go.SetActive(true);
            go.GetComponent<Animator>().Play("ArrowStart");
        }
        // Points continue from the saved total rather than starting at zero.
        points = PlayerPrefs.GetInt("points");
        nearestRaw = PutRaw(true, number++);
        StartCoroutine(Spawn());
        StartPointsWorker();
        StartCoroutine(PointsWorker());
        moveScript.RefreshRoom();
        Tutorial("Make swipe by your finger \n in shown direction \n for dancing!");
        componentAnalitycs.LogScreen("Dance Hero");


    }
    /// <summary>
    /// Starts free mode: no arrows and no lives, a 20-second countdown run by Update through
    /// isGameoverFree, and PointsWorker for level and score. Swipes are read only while isGameOver
    /// is false, and StartFree leaves that flag as it is.
    /// </summary>
    public void StartFree()
    {
        gameType = "free";
        goYouLoose.SetActive(false);
        goLevelBar.GetComponent<Animator>().Play("Lvl_Bar_Show");
        goMenu.SetActive(true);
        goMenu.GetComponent<Animator>().Play("Menu_Hide");
        StopAllCoroutines();
        foreach (RawWithParam rw in list_Raws)
        {
            Destroy(rw.goRaw);
        }
        list_Raws.Clear();



        animatorGirl.SetInteger("state", 0);
        animatorGirl.Play("Full_anim");
        goTextTimer.SetActive(true);
        isGameoverFree = false;
        timerFree = 20;
        points = PlayerPrefs.GetInt("points");
        StartPointsWorker();
        StartCoroutine(PointsWorker());
        moveScript.RefreshRoom();
        Tutorial("Make disco at home \n turn off the light in your room \n dance under lights from screen!");

        componentAnalitycs.LogScreen("Home party");
    }
    /// <summary>
    /// Ends free mode and returns to the menu. It also sets isGameOver, and its StopAllCoroutines
    /// cancels any pending TurnOffTutorial.
    /// </summary>
    private void GameOverFree()
    {
        gameType = string.Empty;

        isGameOver = isGameoverFree = true;
        goLevelBar.GetComponent<Animator>().Play("Lvl_Bar_Hide");
        StopAllCoroutines();
        goMenu.SetActive(true);
        goMenu.GetComponent<Animator>().Play("Menu_Show");

        if (goTutorial.activeInHierarchy)
        {
            goTutorial.GetComponent<Animator>().Play("Tutorial_hide");
        }
        goTextTimer.SetActive(false);
        ShowADS();
    }

    /// <summary>
    /// Unlocks the item for the new level by saving its asset name as a PlayerPrefs key with value
    /// 1, then shows the matching banner with its Animator at 0.35 speed. Sounds come from a
    /// SoundController on the object named Sphere, looked up on each call; the other items come
    /// from moveScript lists. Level 0 and levels from 21 on unlock nothing and leave rewardText as
    /// it was.
    /// </summary>
    private void DefineReward()
    {
        switch (level)
        {
            case 1://sound
                PlayerPrefs.SetInt(GameObject.Find("Sphere").GetComponent<SoundController>().list_audio[1].name, 1);
                rewardText = "New sound unlocked!";
                SoundUnl.SetActive(true);
                SoundUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 2://new room
                PlayerPrefs.SetInt(moveScript.list_wallsTextures[1].name, 1);
                rewardText = "You have unlocked new room design!";
                RoomUnl.SetActive(true);
                RoomUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 3://new floor
                PlayerPrefs.SetInt(moveScript.list_floorTextures[1].name, 1);
                rewardText = "You have unlocked new dance floor design!";
                FloorUnl.SetActive(true);
                FloorUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 4://sound
                PlayerPrefs.SetInt(GameObject.Find("Sphere").GetComponent<SoundController>().list_audio[2].name, 1);
                rewardText = "New sound unlocked!";
                SoundUnl.SetActive(true);
                SoundUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 5://room decoration
                PlayerPrefs.SetInt(moveScript.list_starsTextures[1].name, 1);
                rewardText = "New decoration unlocked!";
                goDecorationUnl.SetActive(true);
                goDecorationUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 6://new ball
                PlayerPrefs.SetInt(moveScript.list_ballTextures[1].name, 1);
                rewardText = "You have unlocked new disco ball!";
                goBallUnl.SetActive(true);
                goBallUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 7://floor
                PlayerPrefs.SetInt(moveScript.list_floorTextures[2].name, 1);
                rewardText = "You have unlocked new dance floor design!";
                FloorUnl.SetActive(true);
                FloorUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 8://sound
                PlayerPrefs.SetInt(GameObject.Find("Sphere").GetComponent<SoundController>().list_audio[3].name, 1);
                rewardText = "New sound unlocked!";
                SoundUnl.SetActive(true);
                SoundUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 9://room
                PlayerPrefs.SetInt(moveScript.list_wallsTextures[3].name, 1);
                rewardText = "You have unlocked new room design!";
                RoomUnl.SetActive(true);
                RoomUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 10://new ball
                PlayerPrefs.SetInt(moveScript.list_ballTextures[2].name, 1);
                rewardText = "You have unlocked new disco ball!";
                goBallUnl.SetActive(true);
                goBallUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 11://sound
                PlayerPrefs.SetInt(GameObject.Find("Sphere").GetComponent<SoundController>().list_audio[4].name, 1);
                rewardText = "New sound unlocked!";
                SoundUnl.SetActive(true);
                SoundUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 12://new floor
                PlayerPrefs.SetInt(moveScript.list_floorTextures[3].name, 1);
                rewardText = "You have unlocked new dance floor design!";
                FloorUnl.SetActive(true);
                FloorUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 13://room decoration
                PlayerPrefs.SetInt(moveScript.list_starsTextures[2].name, 1);
                rewardText = "New decoration unlocked!";
                goDecorationUnl.SetActive(true);
                goDecorationUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 14://room
                PlayerPrefs.SetInt(moveScript.list_wallsTextures[4].name, 1);
                rewardText = "You have unlocked new room design!";
                RoomUnl.SetActive(true);
                RoomUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 15://room decoration
                PlayerPrefs.SetInt(moveScript.list_starsTextures[3].name, 1);
                rewardText = "New decoration unlocked!";
                goDecorationUnl.SetActive(true);
                goDecorationUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 16://new floor
                PlayerPrefs.SetInt(moveScript.list_floorTextures[4].name, 1);
                rewardText = "You have unlocked new dance floor design!";
                FloorUnl.SetActive(true);
                FloorUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 17://room
                PlayerPrefs.SetInt(moveScript.list_wallsTextures[2].name, 1);
                rewardText = "You have unlocked new room design!";
                RoomUnl.SetActive(true);
                RoomUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 18://new ball
                PlayerPrefs.SetInt(moveScript.list_ballTextures[3].name, 1);
                rewardText = "You have unlocked new disco ball!";
                goBallUnl.SetActive(true);
                goBallUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 19://room decoration
                PlayerPrefs.SetInt(moveScript.list_starsTextures[4].name, 1);
                rewardText = "New decoration unlocked!";
                goDecorationUnl.SetActive(true);
                goDecorationUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 20://new ball
                PlayerPrefs.SetInt(moveScript.list_ballTextures[4].name, 1);
                rewardText = "You have unlocked new disco ball!";
                goBallUnl.SetActive(true);
                goBallUnl.GetComponent<Animator>().speed = 0.35f;
                break;
            case 21:
                break;
            case 22:
                break;
            case 23:
                break;
            case 24:
                break;
            case 25:
                break;
            default:
                break;
        }
        // Saves even when no case wrote anything.
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Label of the free-mode countdown, shown by StartFree and hidden by GameOverFree.
    /// </summary>
    public GameObject goTextTimer;
    /// <summary>
    /// Shows the hint for the current mode during its first two starts, counted separately per mode
    /// in PlayerPrefs: a counter of 0 or 1 shows the hint and is raised, and 2 stops it. The hero
    /// hint stays until a correct swipe or GameOver hides it; the free hint is hidden after 5
    /// seconds.
    /// </summary>
    private void Tutorial(string _text)
    {
        if (gameType == "hero")
    {
            if (PlayerPrefs.GetInt("TutorialHero") < 2)
            {
                PlayerPrefs.SetInt("TutorialHero", PlayerPrefs.GetInt("TutorialHero") + 1);
                goTutorial.SetActive(true);
                GameObject.Find("TextTutorialInfo").GetComponent<Text>().text = _text;
            }
        }
        else if (gameType == "free")
    {
            if (PlayerPrefs.GetInt("Tutorialfree") < 2)
            {
                Debug.Log("Message");
                PlayerPrefs.SetInt("Tutorialfree", PlayerPrefs.GetInt("Tutorialfree") + 1);
                goTutorial.SetActive(true);
                GameObject.Find("TextTutorialInfo").GetComponent<Text>().text = _text;

                StartCoroutine(TurnOffTutorial());
            }
        }
    }


    /// <summary>
    /// Hides the tutorial 5 seconds after it appears, unless StopAllCoroutines cancels this first
    /// or the tutorial is already inactive.
    /// </summary>
    IEnumerator TurnOffTutorial()
    {
        yield return new WaitForSeconds(5f);
        if (goTutorial.activeInHierarchy)
        {
            goTutorial.GetComponent<Animator>().Play("Tutorial_hide");
        }
    }

    /// <summary>
    /// Toggles the return walk when a collider tagged Player enters, so a second entry before the
    /// dancer is back cancels the walk.
    /// </summary>
    void OnTriggerEnter(Collider coll)
    {
        Debug.Log("Message");
        if (coll.tag == "Player")
        {
            Debug.Log(coll.tag);
            isNeedMooveBackPlayer = !isNeedMooveBackPlayer;
        }
    }

    /// <summary>
    /// Shows an interstitial at each game end and then requests the next one.
    /// </summary>
    private void ShowADS()
    {
        admobManager.ShowInterstitial();
        admobManager.LoadInterstitial(false);
    }

    /// <summary>
    /// Registers HandleNotification as the callback for incoming push notifications.
    /// </summary>
    private void InitNotification()
    {
        OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);
    }

    /// <summary>
    /// Static, so it works on the saved total only. When the extra data contains a money key, it
    /// adds the integer value of every entry, not only money, to the saved points, saving after
    /// each. int.Parse throws on a value that is not an integer, leaving later entries unadded.
    /// </summary>
    private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        bool moneyReward = (additionalData != null && additionalData.ContainsKey("money"));
        if (moneyReward)
        {
            foreach (var data in additionalData)
            {
                var value = data.Value.ToString();
                int tempPoints = PlayerPrefs.GetInt("points");
                tempPoints = tempPoints + int.Parse(value);
                PlayerPrefs.SetInt("points", tempPoints);
                PlayerPrefs.Save();
            }

        }
    }
    /// <summary>
    /// Message of the latest unlock, set by DefineReward.
    /// </summary>
    public string rewardText;
}
