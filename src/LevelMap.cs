/*
 * Builds a star-map level select screen at startup from a SQLite database. It reads star and level
 * rows for the configured constellations and creates, for each star, a point, a line to the
 * previous star, objective star icons and a clickable level button, then centres the map and
 * limits camera swiping to it. Progress read from the shared game state decides whether the map
 * plays an animation that draws the line to the next level or one that reveals a newly unlocked
 * constellation. Both animations disable the level buttons and hide the ping until they finish.
 * The ping marks the current level, and the zoom controller focuses on it whenever the ping is
 * turned on. Start must run before the public methods are used, because they rely on
 * levelMapPoints and pingObj, which it fills.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Mono.Data.Sqlite;

/// <summary>
/// Derives from Singlet&lt;LevelMap&gt;, the same base through which GameState is reached in this
/// class as Singlet&lt;GameState&gt;.Instance.
/// </summary>
public class LevelMap : Singlet<LevelMap>
{
    /// <summary>
    /// Inspector data for one constellation. Id is upper-cased into the ConID IN list of the star
    /// queries, unlockLevel is compared with the highest completed level ID, and requiredObjectives
    /// is compared with the completed objective count.
    /// </summary>
    [Serializable]
    public class Constellation {
        public string Id;
        public string Name;
        public GameObject obj;
        /// <summary>
        /// Level ID whose completion reveals this constellation; when it equals the highest
        /// completed level ID during a move to the next level, Start begins the switch sequence.
        /// </summary>
        public int unlockLevel;
        /// <summary>
        /// Objective count needed before the reveal animation may play; when more are required,
        /// DisplayConstellationLock shows this number on a lock at the next constellation's
        /// lockPosition.
        /// </summary>
        public int requiredObjectives;
        /// <summary>
        /// Local position, under the map, of the lock icon shown when the previous constellation's
        /// requirement isn't met.
        /// </summary>
        public Vector3 lockPosition;
        /// <summary>
        /// Sound name played through MasterAudio when the constellation is revealed; a null or
        /// empty value plays nothing.
        /// </summary>
        public string revealSoundFx;
    }

    /// <summary>
    /// Order matters: the lock logic pairs entry i with entry i + 1, and the display loop in Start
    /// stops at the constellation being switched to.
    /// </summary>
    public Constellation[] constellations;
    public Transform constellationLock;
    public GameObject constellationRevealFx;

    /// <summary>
    /// Only x and y feed cameraOffset; Start later subtracts the ping position from it, and
    /// MoveToNextLevel subtracts it from camera positions.
    /// </summary>
    public Vector3 mapOffset;
    /// <summary>
    /// RA is multiplied by -x, which mirrors the map horizontally, DEC by y, and z is used directly
    /// as the depth of every point.
    /// </summary>
    public Vector3 mapScale;
    public Transform sky;
    /// <summary>
    /// Templates cloned for each map element; Start hides point, line, levelNumber, completedLine
    /// and the star icons once all clones exist.
    /// </summary>
    public Transform point;
    public Transform levelNumber;
    public Transform line;
    public Transform completedLine;
    /// <summary>
    /// Used as the ping itself rather than cloned; Start moves it to the current level.
    /// </summary>
    public Transform ping;
    public Transform pingClicked;
    public Transform shootingStarsParticles;
    public Transform emptyStar;
    public Transform fullStar;
    public Transform animatedStar;
    public ParticleSystem starFieldParticles;
    public ParticleSystem fallingStars;
    /// <summary>
    /// Multiplies both the spacing and the scale of objective icons.
    /// </summary>
    public float starScale;
    public PaintAlpha starField;

    public Transform mapCamera;
    public UIZoomWindow zoomController;

    /// <summary>
    /// Fraction of the line grown per second; at 1.0 the line to the next level takes about one
    /// second to draw.
    /// </summary>
    public float moveToNextLevelSpeed = 1.0f;

    /// <summary>
    /// Set in Start, then cleared when no open level remains, when a constellation switch is
    /// pending, or at the end of MoveToNextLevel.
    /// </summary>
    public bool moveToNextLevel = false;

    /// <summary>
    /// Invoked once, as the last step of Start.
    /// </summary>
    public Action OnInit;

    /// <summary>
    /// Depends on pingObj, which Start assigns, so it is only meaningful after Start has run.
    /// </summary>
    public Vector3 focalPoint {
        get {
            return pingObj.position - cameraOffset;
        }
    }

    /// <summary>
    /// Set after the map, camera and constellation locks are ready, before the notification
    /// observer and OnInit.
    /// </summary>
    [HideInInspector]
    public bool initComplete;

    /// <summary>
    /// The z part is fixed at 10, whatever mapOffset.z holds.
    /// </summary>
    [HideInInspector]
    public Vector3 cameraOffset;

    /// <summary>
    /// True when the highest completed level ID equals some constellation's unlockLevel during a
    /// move to the next level; SwitchConstellation clears it at its end.
    /// </summary>
    [HideInInspector]
    public bool switchConstellations;

    /// <summary>
    /// True when that constellation's requiredObjectives is at most the completed objective count;
    /// otherwise Start places the ping at a completed level that still has open objectives.
    /// </summary>
    [HideInInspector]
    public bool allowConstellationSwitching;

    Vector3 pingPos = Vector3.zero;

    /// <summary>
    /// The point most recently created by the loop in Start, which later rows and the line logic
    /// inspect.
    /// </summary>
    LevelMapPoint lastLevelMapPoint;
    /// <summary>
    /// One entry per plotted star, in StarID order, so an entry's index equals the
    /// levelPointCounter value at its creation; decorative stars keep levelID 0.
    /// </summary>
    public List<LevelMapPoint> levelMapPoints = new List<LevelMapPoint>();

    /// <summary>
    /// Index of the level just finished; its animated objective icons pop during the animations.
    /// </summary>
    int lastCompletedLevelIndex;
    /// <summary>
    /// Index of the current level, whose hidden objective icons are revealed at the end of the
    /// animations.
    /// </summary>
    int activeLevelIndex;
    /// <summary>
    /// Connection opened in Start and kept for later queries in the same method.
    /// </summary>
    SQLite sql;

    int lastCompletedLevelID;
    int highestCompletedLevelID;

    /// <summary>
    /// x is the horizontal gap between objective icons and the negative y drops the icon row below
    /// its point; with starScale 1 they are 0.22 and -0.2.
    /// </summary>
    Vector2 starSpacing;

    public GameObject inputManager;

    Transform pingObj;
    /// <summary>
    /// The line that leads into the current level, grown from zero length by MoveToNextLevel.
    /// </summary>
    Transform movingLineObject;
    /// <summary>
    /// The current level's point, enlarged and made clickable at the end of either animation.
    /// </summary>
    Transform movingLineTarget;

    int objectivesCompleted;
    UISwipe mapCameraSwipe;
    /// <summary>
    /// Hides Component.transform; Start caches it and uses it as the parent of every created object
    /// so scaling the map scales them.
    /// </summary>
    Transform transform;

    /// <summary>
    /// Order of the regions matters: the switching flags must be known before points are built,
    /// since they choose icon templates, button scale and which lines are drawn.
    /// </summary>
    void Start()
    {
        transform = this.gameObject.transform;

        if (mapCamera == null) {
            mapCamera = Camera.main.transform;
        }

        if (zoomController == null) {
            zoomController = FindObjectOfType<UIZoomWindow>();
        }

        mapCameraSwipe = mapCamera.GetComponent<UISwipe>();
        cameraOffset = new Vector3(mapOffset.x, mapOffset.y, 10.0f);

        lastCompletedLevelID = Singlet<GameState>.Instance.lastCompletedLevelID;
        highestCompletedLevelID = Singlet<GameState>.Instance.highestCompletedLevelID;
        // Replaying an earlier level leaves lastCompletedLevelID below highestCompletedLevelID, so
        // the next-level animation is skipped.
        moveToNextLevel = Singlet<GameState>.Instance.levelCompleted == 1 && lastCompletedLevelID == highestCompletedLevelID ? true : false;
        // Used to gate constellation switching and to decide which locks to show.
        objectivesCompleted = Singlet<GameState>.Instance.GetCompletedObjectivesCount();

        if (inputManager == null) {
            inputManager = GameObject.FindGameObjectWithTag("UserInputManager");
        }

        if (Debug.isDebugBuild) {
            Debug.Log("highestCompletedLevelID: " + highestCompletedLevelID + " lastCompletedLevelID: " + lastCompletedLevelID);
        }

        #region DETERMINE CONSTELLATION + LEVEL SWITCHING
        // Builds the quoted list for the SQL IN clauses; Ids "ori" and "cyg" give 'ORI','CYG'.
        string constIds = string.Empty;
        for(int i = 0; i != constellations.Length; i++) {
            if (i != 0) {
                constIds += ",";
            }
            constIds += "'" + constellations[i].Id.ToUpper() + "'";
        }

        sql = Singlet<GameState>.Instance.OpenDB();
        // Picks the lowest-numbered level that is active and not yet completed.
        int currentLevelID = sql.ExecuteScalar(
            "SELECT LevelID " +
            "FROM Levels " +
            "WHERE LevelActive = 1 AND LevelCompleted = 0 " +
            "ORDER BY LevelID " +
            "LIMIT 1"
        );

        //currentLevelID is 0 if all current levels are done
        if (currentLevelID == 0) {
            moveToNextLevel = false;
        } else if (moveToNextLevel) { //determine if we need to to switch to new constellation when the active level has changed
            // Only the first constellation whose unlockLevel matches counts, because of the break.
            for(int i = 0; i != constellations.Length; i++) {
                if (constellations[i].unlockLevel == highestCompletedLevelID) { //if last completed level is the unlock level
                    switchConstellations = true;

                    if (constellations[i].requiredObjectives <= objectivesCompleted) {
                        allowConstellationSwitching = true;
                    }
                    break;
                }
            }
        }

        if (Debug.isDebugBuild) {
            Debug.Log("currentLevelID: " + currentLevelID);
        }
        #endregion

        #region CREATE TRANFORMS + COLOR FOR MAP POINTS
        // StarID order makes consecutive rows neighbours on the map, so each plotted star is
        // joined to the one before it; rows with a null LevelID are decorative stars.
        SqliteDataReader stars = sql.ExecuteQuery("SELECT * FROM LevelsAndStars WHERE ConID IN (" + constIds + ") ORDER BY StarID");

        int levelPointCounter = 0;
        int levelAndStarCounter = 0;
        Vector3 levelMapPointPosition = Vector3.zero;
        Vector3 previousLevelMapPointPosition = levelMapPointPosition;
        int levelID = 0;
        Color col = new Color();
        List<Vector4> starFieldData = new List<Vector4>();
        int levelMapPointCount = 0;
        // The bounds start inverted so the first star sets both min and max; a first star at x =
        // -3 makes xMin and xMax both -3.
        Rect mapBounds = new Rect(100000, 100000, 0, 0);
        mapBounds.xMax = -100000;
        mapBounds.yMax = -100000;

        starSpacing = new Vector2(0.22f * starScale, -0.2f * starScale);

        while (stars.Read()) {
            //we haven't reached the first level point, use the placeholder point as the location of the first transform
            if (stars.IsDBNull(stars.GetOrdinal("LevelID"))) {
                levelID = 0;
            } else {
                levelID = stars.GetInt16(stars.GetOrdinal("LevelID"));
            }

            if (!stars.IsDBNull(stars.GetOrdinal("RA"))) { //skip null data -- typically yea-bright-stars with no ra/dec info
                // With mapScale.x 2, an RA of 5 gives x = -10.
                levelMapPointPosition.x = -stars.GetFloat(stars.GetOrdinal("RA")) * mapScale.x;
                levelMapPointPosition.y = stars.GetFloat(stars.GetOrdinal("DEC")) * mapScale.y;
                levelMapPointPosition.z = mapScale.z;

                mapBounds.xMin = Mathf.Min(mapBounds.xMin, levelMapPointPosition.x);
                mapBounds.xMax = Mathf.Max(mapBounds.xMax, levelMapPointPosition.x);
                mapBounds.yMin = Mathf.Min(mapBounds.yMin, levelMapPointPosition.y);
                mapBounds.yMax = Mathf.Max(mapBounds.yMax, levelMapPointPosition.y);

                // Non-plotted rows still widen the bounds but create no point, line or button, and
                // don't reset the chain.
                bool plotStar = stars.GetBoolean(stars.GetOrdinal("PlotStar"));
                if (plotStar) { //create transform based on LevelsAndStars data
                    lastLevelMapPoint = new LevelMapPoint();

                    lastLevelMapPoint.levelID = levelID;

                    lastLevelMapPoint.point = (Transform)Instantiate(point, levelMapPointPosition, Quaternion.identity);

                    levelMapPoints.Add(lastLevelMapPoint);

                    // StarColor holds a packed ARGB integer, the same form AssignColorToStars
                    // writes with ToArgb.
                    lastLevelMapPoint.point.GetComponent<SpriteRenderer>().color = col.FromArgb(stars.GetInt32(stars.GetOrdinal("StarColor")));

                    if (levelID != 0) {
                        //check level complete and update transform status
                        if (stars.GetInt16(stars.GetOrdinal("LevelCompleted")) != 0) {
                            lastLevelMapPoint.status = LevelMapPointStatus.Complete;
                        }

                        #region populate level text information

                        Vector3 iconPos = Vector3.zero;
                        int numOfObjectives = 0;
                        if (!stars.IsDBNull(stars.GetOrdinal("LevelObjectives"))) {
                            numOfObjectives = stars.GetInt16(stars.GetOrdinal("LevelObjectives")) + 1; //add one for the first star which will determine level complete
                            // Centres the icon row under the point; LevelObjectives 2 gives 3
                            // icons, so with starScale 1 they sit at x - 0.22, x and x + 0.22, and
                            // at y - 0.23.
                            iconPos = new Vector3(levelMapPointPosition.x - (((numOfObjectives - 1)) * starSpacing.x) / 2, levelMapPointPosition.y + starSpacing.y - 0.03f, levelMapPointPosition.z);
                        }
                        #endregion

                        //update level colors and add button

                        if (lastLevelMapPoint.status == LevelMapPointStatus.Complete) {
                            // Button scale shrinks as MAG grows; MAG 2 gives 7 - 0.6 = 6.4 times
                            // the point's scale.
                            AddLevelButton(levelPointCounter, stars.GetString(stars.GetOrdinal("LevelFile")), lastLevelMapPoint.point.localScale * (7.0f - (stars.GetFloat(stars.GetOrdinal("MAG")) * 0.30f)));

                            // Placed 0.1 in front of the point so the number draws over it.
                            lastLevelMapPoint.number = (Transform)Instantiate(levelNumber, levelMapPointPosition + new Vector3(0.0f, 0.0f, -0.1f), Quaternion.identity);
                            lastLevelMapPoint.number.GetComponent<MeshRenderer>().sortingOrder = 2;
                            lastLevelMapPoint.number.GetComponent<TextMesh>().text = levelID.ToString();
                            lastLevelMapPoint.number.SetParent(transform, true); //parent to this for dynamic scaling
                            
                            // A second copy, offset slightly right and down and a little behind
                            // the first, is coloured dark and translucent and kept as
                            // numberShadow.
                            lastLevelMapPoint.number = (Transform)Instantiate(lastLevelMapPoint.number, levelMapPointPosition + new Vector3(0.007f, -0.007f, -0.08f), Quaternion.identity);
                            lastLevelMapPoint.numberShadow = lastLevelMapPoint.number;
                            lastLevelMapPoint.number.GetComponent<MeshRenderer>().sortingOrder = 2;

                            TextMesh levelNumberText = lastLevelMapPoint.number.GetComponent<TextMesh>();
                            levelNumberText.text = levelID.ToString();
                            levelNumberText.color = new Color(0,0,0,0.8f);
                            
                            lastLevelMapPoint.number.SetParent(transform, true); //parent to this for dynamic scaling

                            // One row per objective, read in step with the icons after the first.
                            SqliteDataReader objectiveRows = sql.ExecuteQuery("SELECT ObjectiveComplete FROM LevelObjectives WHERE LevelID = " + levelID);

                            lastLevelMapPoint.objectives = new Transform[numOfObjectives];

                            // Icon 0 is always full because the level is complete; later icons are
                            // full or empty per objective row. The level just finished gets
                            // animatedStar so MoveToNextLevel can pop its icons. When there are
                            // fewer rows than icons, the extra slots stay null, which the check
                            // below skips.
                            for (int i = 0; i < numOfObjectives; i++) {
                                if (i == 0) {
                                    if (moveToNextLevel && levelID == lastCompletedLevelID) {
                                        lastLevelMapPoint.objectives[i] = (Transform)Instantiate(animatedStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                    } else {
                                        lastLevelMapPoint.objectives[i] = (Transform)Instantiate(fullStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                    }
                                } else if (objectiveRows.Read()) {
                                    if (objectiveRows.GetBoolean(0)) {
                                        if (moveToNextLevel && levelID == lastCompletedLevelID) {
                                            lastLevelMapPoint.objectives[i] = (Transform)Instantiate(animatedStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                        } else {
                                            lastLevelMapPoint.objectives[i] = (Transform)Instantiate(fullStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                        }
                                    } else {
                                        lastLevelMapPoint.objectives[i] = (Transform)Instantiate(emptyStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                    }
                                }

                                if (lastLevelMapPoint.objectives[i] != null) {
                                    lastLevelMapPoint.objectives[i].localScale *= starScale;
                                    lastLevelMapPoint.objectives[i].SetParent(transform, true);
                                }
                            }

                            objectiveRows.Close();
                            objectiveRows = null;

                            // Counts completed levels; used at the end of Start to thin the
                            // falling stars.
                            levelAndStarCounter++;
                        } else if (levelID == currentLevelID) {
                            // Reached only for the current level when it isn't complete.
                            activeLevelIndex = levelPointCounter;
                            Vector3 buttonScale = lastLevelMapPoint.point.localScale;

                            // Shown at half size right away unless a move animation will enlarge
                            // it later; both animations set 0.5 at their end.
                            if (!moveToNextLevel || switchConstellations) {
                                buttonScale = new Vector3(0.5f, 0.5f, 1f);
                            }

                            AddLevelButton(levelPointCounter, stars.GetString(stars.GetOrdinal("LevelFile")), buttonScale);

                            lastLevelMapPoint.objectives = new Transform[numOfObjectives];

                            // Icons for an animated arrival are created hidden and revealed one by
                            // one when the animation ends.
                            if ((moveToNextLevel && !switchConstellations) || allowConstellationSwitching) {
                                for (int i = 0; i < numOfObjectives; i++) {
                                    lastLevelMapPoint.objectives[i] = (Transform)Instantiate(animatedStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                    lastLevelMapPoint.objectives[i].SetParent(transform, true);
                                    lastLevelMapPoint.objectives[i].gameObject.SetActive(false);
                                }
                            } else {
                                for (int i = 0; i < numOfObjectives; i++) {
                                    lastLevelMapPoint.objectives[i] = (Transform)Instantiate(emptyStar, new Vector3(iconPos.x + (i * starSpacing.x), iconPos.y, iconPos.z - 2.0f), Quaternion.identity);
                                    lastLevelMapPoint.objectives[i].localScale *= starScale;
                                    lastLevelMapPoint.objectives[i].SetParent(transform, true);
                                }
                            }
                        }

                        // Active replaces any earlier status of the current level's point.
                        if (levelID == currentLevelID) {
                            lastLevelMapPoint.status = LevelMapPointStatus.Active;
                            pingPos = levelMapPointPosition;
                            if (lastLevelMapPoint.status != LevelMapPointStatus.Complete) {
                                movingLineTarget = lastLevelMapPoint.point;
                            }
                        } else if (levelID == lastCompletedLevelID) {
                            lastCompletedLevelIndex = levelPointCounter;
                        }
                    }

                    // Pushes the point 0.05 back in z so numbers and icons draw in front of it.
                    lastLevelMapPoint.point.localPosition = lastLevelMapPoint.point.localPosition - new Vector3(0f, 0f, 0.05f);
                    lastLevelMapPoint.point.SetParent(transform, true);

                    levelPointCounter++;
                }

                // levelMapPointCount is reset by stars without RA, so no line is drawn across such
                // a gap.
                if (levelMapPointCount > 0 && plotStar) { //have we iterated past the first level map point?
                    //create line between previous level map point and this one (if not a fake level map point)
                    Vector3 lineScale = line.localScale;
                    lineScale.x = 1f;
                    // Line length is ten times the distance; points 0.5 apart give a y scale of 5.
                    lineScale.y = Vector3.Distance(previousLevelMapPointPosition, levelMapPointPosition) * 10f;
                    lineScale.z = 1f;
                    // levelPointCounter was already incremented for this point, so minus 2 is the
                    // previous point, which owns the line.
                    int linePointIndex = levelPointCounter - 2;

                    /*
                    O---- completed level
                    + ---- completed line
                    X---- unfinished level
                    - ---- inactive line

                    CASES

                    1)  This is the active level -> O +
                    2)  This is just a level -> O -
                    3) This is the last level -> X (no line)
                    4) Next active level is on a different map -> O + X
                    */

                    if (levelMapPoints[linePointIndex].status == LevelMapPointStatus.Complete) { //case 1 and 4
                        // Lays a plain line underneath, so the path shows while the completed line
                        // grows over it in MoveToNextLevel; the point's line field then refers to
                        // the completed line.
                        if (moveToNextLevel && !switchConstellations && levelMapPoints[levelPointCounter-1].status != LevelMapPointStatus.Complete) {
                            levelMapPoints[linePointIndex].line = (Transform)Instantiate(line, previousLevelMapPointPosition, Quaternion.identity);
                            AlignLine(levelMapPoints[linePointIndex].line, levelMapPointPosition, lineScale);
                            levelMapPoints[linePointIndex].line.SetParent(transform, true);
                        }

                        levelMapPoints[linePointIndex].line = (Transform)Instantiate(completedLine, previousLevelMapPointPosition, Quaternion.identity);
                        // Adds a star-field cluster at the start of each completed line with a
                        // radius of a quarter of its length; a y scale of 5 gives radius 1.25.
                        starFieldData.Add(new Vector4(previousLevelMapPointPosition.x, previousLevelMapPointPosition.y, previousLevelMapPointPosition.z, lineScale.y * 0.25f));
                    } else { //case 2
                        levelMapPoints[linePointIndex].line = (Transform)Instantiate(line, previousLevelMapPointPosition, Quaternion.identity);
                    }

                    AlignLine(levelMapPoints[linePointIndex].line, levelMapPointPosition, lineScale);
                    levelMapPoints[linePointIndex].line.SetParent(transform, true);

                    // Remembers the line into the current level as the one MoveToNextLevel grows.
                    if (levelID == currentLevelID && lastLevelMapPoint.status != LevelMapPointStatus.Complete) { //case 3
                        if (Debug.isDebugBuild) {
                            Debug.Log("assigning " + levelMapPoints[linePointIndex].line.name + " movingLineObject ... levelID: " + levelID + " currentLevelID: " + currentLevelID + " levelCompleted: " + lastLevelMapPoint.status);
                        }
                        movingLineObject = levelMapPoints[linePointIndex].line;
                    }
                }

                // Only plotted stars advance the chain and become the start of the next line.
                if (plotStar) {
                    levelMapPointCount++;
                    previousLevelMapPointPosition = levelMapPointPosition;
                }
            } else { //reset level count so we don't create a line over nulled star info
                levelMapPointCount = 0;
            }
        }

        stars.Close();
        stars = null;

        // Uses 30 particles per unit of radius.
        CreateStarField(starFieldData.ToArray(), 30);
        #endregion
        #region INIT PING OBJECT

        // The ping template itself is moved rather than cloned.
        pingObj = ping;
        pingObj.position = pingPos;
        #endregion

        #region DISPLAY CONSTELLATIONS
        // Shows each constellation unlocked at or below the highest completed level; the break
        // stops the loop at the one being switched to, leaving it and all later entries for
        // SwitchConstellation.
        for(int i = 0; i != constellations.Length; i++) {
            if (constellations[i].unlockLevel <= highestCompletedLevelID) {
                if (constellations[i].unlockLevel == highestCompletedLevelID && switchConstellations) {
                    break;
                }

                if (Debug.isDebugBuild) {
                    Debug.Log("constellation id: " + constellations[i].Id);
                }

                if (constellations[i].obj != null) {
                    constellations[i].obj.SetActive(true);
                }
            }
        }
        #endregion

        #region ADJUST SCALE BASED UPON CONSTELLATION
        // Moves the map so the bounds' centre lands at the parent's origin; bounds from x -10 to
        // -2 give halfWidth 4 and an x position of 10 - 4 = 6, putting the centre -6 at 0.
        float halfWidth = mapBounds.width / 2;
        float halfHeight = mapBounds.height / 2;
        transform.localPosition = new Vector3(-mapBounds.xMin - halfWidth, -mapBounds.yMin - halfHeight, -2.0f);

        // Swipe bounds extend past the map by a quarter of the ortho size times the aspect
        // sideways, three quarters below and one quarter above; ortho size 8 with aspect 1.5 adds
        // 3 on each side, 6 below and 2 above.
        float orthoSize = mapCamera.camera.orthographicSize / 4;
        float halfScreenOrhtoSize = orthoSize * mapCamera.camera.aspect;
        mapCameraSwipe.SetBounds(-halfWidth - halfScreenOrhtoSize, halfWidth + halfScreenOrhtoSize, -halfHeight - (orthoSize * 3), halfHeight + orthoSize);
        #endregion

        #region POSITION CAMERA
        if (Debug.isDebugBuild) {
            Debug.Log("****** moveToNextLevel: " + moveToNextLevel + " switchConstellations: " + switchConstellations + " allowConstellationSwitching: " + allowConstellationSwitching);
        }

        // A pending constellation switch takes priority over the move animation, which takes
        // priority over a level-up.
        if (switchConstellations) {
            // Cleared so the move animation doesn't run and the focus check below can apply.
            moveToNextLevel = false;
            if (allowConstellationSwitching) {
                StartCoroutine(SwitchConstellation(movingLineTarget));
            } else {
                // Without enough objectives, the ping goes to the newest completed level in these
                // constellations that still has unfinished objectives, found by matching its
                // LevelFile to a button's levelName.
                SqliteDataReader levelRow = sql.ExecuteQuery(
                    "SELECT LevelFile " +
                    "FROM LevelsAndStars ls " +
                    "WHERE ls.LevelCompleted > 0 " +
                    "AND ls.ConID IN (" + constIds + ") " +
                    "AND ls.LevelObjectives > (SELECT COUNT(LevelID) FROM LevelObjectives lo WHERE lo.LevelID = ls.LevelID AND lo.ObjectiveComplete = 1) " +
                    "ORDER BY ls.LevelID DESC " +
                    "LIMIT 1"
                );

                if (levelRow.Read()) {
                    string levelName = levelRow.GetString(0);

                    for (int i = 0; i < levelMapPoints.Count; i++) {
                        if (levelMapPoints[i].button != null && levelMapPoints[i].button.levelName == levelName) {
                            pingObj.position = levelMapPoints[i].point.position;
                            break;
                        }
                    }
                }

                levelRow.Close();
                levelRow = null;
            }
        } else if (moveToNextLevel) {
            StartCoroutine(MoveToNextLevel(movingLineTarget, movingLineObject));
        } else if (Singlet<GameState>.Instance.levelingUp) {
            DisableLevelButtons();
            // Buttons come back after 9 seconds.
            Invoke("EnableLevelButtons", 9.0f);
        }

        // Focuses at once when no animation will move the camera, or when a move was requested but
        // no line leads to the current level.
        if ((!moveToNextLevel && !switchConstellations) || (moveToNextLevel && movingLineObject == null)) {
            // mapOffset becomes the old offset minus the ping position, keeping the camera
            // offset's z.
            mapOffset -= (pingObj.position);
            mapOffset.z = cameraOffset.z;
            zoomController.FocusOnPing();
        }
        #endregion

        DisplayConstellationLock();

        //hide template objects
        point.gameObject.SetActive(false);
        line.gameObject.SetActive(false);
        levelNumber.gameObject.SetActive(false);
        completedLine.gameObject.SetActive(false);
        emptyStar.gameObject.SetActive(false);
        fullStar.gameObject.SetActive(false);
        animatedStar.gameObject.SetActive(false);

        if (fallingStars != null) {
            // With an emission rate of 10 and 4 completed levels, the rate becomes 10 / 5 = 2;
            // above 20 completed levels it becomes a random value between 0 and 10.
            if (levelAndStarCounter <= (fallingStars.emissionRate*2)) {
                fallingStars.emissionRate = fallingStars.emissionRate / (levelAndStarCounter + 1);
            } else {
                fallingStars.emissionRate = UnityEngine.Random.Range(0, fallingStars.emissionRate);
            }
        }

        initComplete = true;

        // Registers for the StartLevel notification, which the StartLevel method below answers by
        // hiding the ping.
        NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");

        if (OnInit != null) {
            OnInit();
        }
    }

    /// <summary>
    /// Makes the indexed point clickable: it gets layer 5, a sphere collider, a UILevelButton
    /// holding the level name and a UISwipeWindow tied to the camera's swipe, and the button is
    /// stored on the point.
    /// </summary>
    void AddLevelButton(int levelMapPointIndex, string buttonName, Vector3 buttonScale)
    {
        Transform levelObj = levelMapPoints[levelMapPointIndex].point;

        //add required colliders for detecting mouse events
        levelObj.gameObject.layer = 5;//UIlayer;

        GameObject levelButtonObj = levelObj.gameObject;

        SphereCollider sphereCollider = levelButtonObj.AddComponent<SphereCollider>();
        sphereCollider.radius = 0.2f; //bigger radius to make clicks easier

        UILevelButton levelButton = levelButtonObj.AddComponent<UILevelButton>();
        levelButton.levelName = buttonName;
        levelButton.levelMap = this;
        levelButton.buttonCollider = sphereCollider;

        UISwipeWindow swipeWindow = levelButtonObj.AddComponent<UISwipeWindow>();
        swipeWindow.swipe = mapCameraSwipe;

        levelMapPoints[levelMapPointIndex].button = levelButton;

        levelObj.localScale = buttonScale;

        // Divides by the scale so the world-space radius stays 0.2 under uniform scaling; a scale
        // of 0.5 gives a local radius of 0.4.
        sphereCollider.radius = sphereCollider.radius / levelObj.localScale.x;
    }

    /// <summary>
    /// LookAt turns the forward axis toward the target, and the 90 degree turn about x then brings
    /// the local y axis, which carries the length from lineScale.y, onto that direction.
    /// </summary>
    void AlignLine(Transform obj, Vector3 targetPos, Vector3 scale)
    {
        obj.localScale = scale;
        obj.LookAt(targetPos, -Vector3.forward);
        obj.Rotate(new Vector3(90, 0, 0), Space.Self);
    }

    /// <summary>
    /// Plays the arrival at the next level: pops the finished level's icons, grows the line to the
    /// target while particles and the camera follow, then enlarges the target button and reveals
    /// its icons.
    /// </summary>
    IEnumerator MoveToNextLevel(Transform targetObj, Transform lineObj)
    {
        DisableLevelButtons();
        TogglePing(false);

        Vector3 scale = Vector3.one;
        float step = 0;
        Vector3 objPos = Vector3.zero;
        Vector3 targetPos = objPos;
        Vector3 camStartPos = objPos;
        Vector3 camEndPos = objPos;

        if (lineObj != null) {
            scale = lineObj.localScale;
            // The line starts at zero length and grows back to its built length.
            lineObj.localScale = new Vector3(scale.x, 0, scale.z);
            step = moveToNextLevelSpeed * Time.deltaTime;
            objPos = lineObj.position;
            targetPos = new Vector3(targetObj.position.x, targetObj.position.y, objPos.z);
            // Camera positions are taken relative to mapOffset, starting at the line's origin and
            // ending at the target.
            camStartPos = new Vector3(objPos.x, objPos.y, mapCamera.localPosition.z) - mapOffset;
            camEndPos = new Vector3(targetPos.x, targetPos.y, mapCamera.localPosition.z) - mapOffset;
            mapCamera.localPosition = camStartPos;
        }

        yield return Yielders.Get(1.0f);

        // Icons without an Animator are skipped with no wait; each pop waits 0.3 seconds.
        foreach (Transform icon in levelMapPoints[lastCompletedLevelIndex].objectives) {
            Animator iconAnim = icon != null ? icon.GetComponent<Animator>() : null;
            if (iconAnim != null) {
                iconAnim.Play("starPop");

                yield return Yielders.Get(0.30f);
            }
        }

        if (lineObj != null) {
            yield return Yielders.Get(0.3f);

            Transform shootingStars = (Transform)Instantiate(shootingStarsParticles, objPos, Quaternion.LookRotation(-(targetPos - objPos)));
            Transform leaderPoint = (Transform)Instantiate(point, objPos, Quaternion.identity); //used to position the particle emitter on the cam

            // step rises by moveToNextLevelSpeed times the frame time, and the line is step times
            // its full length, so the loop ends once step reaches 1; at speed 1 this takes about a
            // second.
            while (lineObj.localScale.y < scale.y) {
                step += moveToNextLevelSpeed * Time.deltaTime;

                shootingStars.localPosition = leaderPoint.localPosition = Vector3.Lerp(objPos, targetPos, step);
                lineObj.localScale = new Vector3(scale.x, step * scale.y, scale.z);
                mapCamera.localPosition = Vector3.Lerp(camStartPos, camEndPos, step);

                yield return null;
            }
        
            // Stops emitting instead of destroying, so particles already emitted can finish.
            shootingStars.particleSystem.emissionRate = 0f;
        }

        if (Singlet<GameState>.Instance.levelingUp) {
            // Waits out the level-up presentation before showing the ping.
            yield return Yielders.Get(7.0f);
        }

        TogglePing(true);

        yield return Yielders.Get(0.1f);

        targetObj.localScale = new Vector3(0.5f, 0.5f, 1f);
        // Enables the collider added by AddLevelButton.
        targetObj.gameObject.GetComponent<SphereCollider>().enabled = true;

        yield return Yielders.Get(0.2f);

        // Reveals the hidden icons of the current level one at a time, 0.3 seconds apart.
        foreach (Transform icon in levelMapPoints[activeLevelIndex].objectives) {
            icon.gameObject.SetActive(true);

            yield return Yielders.Get(0.30f);
        }

        moveToNextLevel = false;
        // Also shows the ping, which refocuses the camera.
        EnableLevelButtons();
    }

    /// <summary>
    /// Reveals a newly unlocked constellation: waits for any level-up, fades it in while the camera
    /// pans and zooms out, plays its effect and sound, then returns to the ping and reveals the
    /// current level's icons.
    /// </summary>
    IEnumerator SwitchConstellation(Transform targetObj)
    {
        #region WAITING ON NOTIFICATION FROM GAMESTATE

        if (Debug.isDebugBuild) {
            Debug.Log("WAITING TO SWITCH CONSTELLATIONS");
        }

        DisableLevelButtons();
        TogglePing(false);

        while(Singlet<GameState>.Instance.levelingUp) {
            yield return null;
        }
        #endregion

        #region DISPLAY NEW CONSTELLATION
        int constIndex = 0;
        // Falls back to the first constellation when no unlockLevel matches.
        for(int i = 0; i != constellations.Length; i++) {
            if (constellations[i].unlockLevel == highestCompletedLevelID) {
                constIndex = i;
                break;
            }
        }

        GameObject constGo= constellations[constIndex].obj;
        SpriteRenderer constImage = constGo.GetComponent<SpriteRenderer>();
        constGo.SetActive(true);

        // Fades from fully transparent to the image's configured colour.
        Color endColor = constImage.color;
        Color startColor = new Color(endColor.r, endColor.g, endColor.b, 0);

        constImage.color = startColor;
        #endregion
        yield return Yielders.Get(1.0f);

        #region FADE IN NEW CONSTELLATION + MOVE CAMERA
        
        float t = 0;
        float easeTime = 0;
        float transDuration = 2f;
        Camera mapCam = mapCamera.camera;

        float startOrthoSize = mapCam.orthographicSize;
        Vector3 camPos = mapCamera.localPosition;
        // The camera aims 1.5 ortho sizes below the constellation; an ortho size of 4 puts it 6
        // units below.
        Vector3 camDestPos = constellations[constIndex].obj.transform.position + new Vector3(0f, -(startOrthoSize + (startOrthoSize / 2)), 0f);

        camDestPos.z = camPos.z;

        // Eases position and zoom over 2 seconds toward the zoom controller's maximum ortho size,
        // updating falling stars each frame.
        while(t < 1) {
            easeTime = Utils.Ease(t, EaseType.InOut);

            mapCamera.localPosition = Vector3.Lerp(camPos, camDestPos, easeTime);
            mapCam.orthographicSize = Mathf.Lerp(startOrthoSize, (float)zoomController.maxOrthoSize, easeTime);

            zoomController.AdjustFallingStars();

            t += Time.deltaTime / transDuration;
            yield return null;
        }
        #endregion

        #region FADE IN CONSTELLATION REVEAL FX
        // Places the reveal effect at the constellation's local position.
        constellationRevealFx.transform.localPosition = constellations[constIndex].obj.transform.localPosition;
        constellationRevealFx.SetActive(true);

        if (!string.IsNullOrEmpty(constellations[constIndex].revealSoundFx)) {
            MasterAudio.PlaySoundAndForget(constellations[constIndex].revealSoundFx);
        }

        t = 0;
        transDuration = 1.0f;

        // Fades the image in over 1 second.
        while(t < 1) {
            constImage.color = Color.Lerp(startColor, endColor, t);

            t += Time.deltaTime / transDuration;
            yield return null;
        }
        #endregion

        // A level-up may still be running, so it waits again before returning to the ping.
        while(Singlet<GameState>.Instance.levelingUp) {
            yield return null;
        }

        yield return Yielders.Get(1.5f);

        zoomController.FocusOnPing(1.5f);

        //animated stars
        foreach (Transform icon in levelMapPoints[lastCompletedLevelIndex].objectives) {
            Animator iconAnim = icon != null ? icon.GetComponent<Animator>() : null;

            if (iconAnim != null) {
                iconAnim.Play("starPop");

                yield return Yielders.Get(0.30f);
            }
        }


        TogglePing(true);

        yield return Yielders.Get(0.1f);

        targetObj.localScale = new Vector3(0.5f, 0.5f, 1f);
        targetObj.gameObject.GetComponent<SphereCollider>().enabled = true;

        yield return Yielders.Get(0.2f);

        //display star icons for current level
        foreach (Transform icon in levelMapPoints[activeLevelIndex].objectives) {
            // Reveals the current level's icons one at a time, 0.3 seconds apart.
            icon.gameObject.SetActive(true);

            yield return Yielders.Get(0.30f);
        }

        switchConstellations = false;
        EnableLevelButtons();
    }

    /// <summary>
    /// Gives each star a random colour with every channel between 0.5 and 1, writing it only where
    /// StarColor is 0 so existing colours stay; it then closes the connection held in sql and
    /// clears the field.
    /// </summary>
    void AssignColorToStars()
    {
        sql = Singlet<GameState>.Instance.OpenDB();
        SqliteDataReader stars = sql.ExecuteQuery("SELECT StarID FROM Stars");

        Color col = new Color();

        while (stars.Read()) {
            col.r = UnityEngine.Random.Range(0.5f, 1f);
            col.g = UnityEngine.Random.Range(0.5f, 1f);
            col.b = UnityEngine.Random.Range(0.5f, 1f);
            col.a = 1;

            sql.ExecuteNonQuery("UPDATE Stars SET StarColor = " + col.ToArgb() + " WHERE StarID = " + stars.GetInt16(0) + " AND StarColor = 0");
        }

        stars.Close();
        stars = null;
        sql.CloseSqlConnection();
        sql = null;
    }

    /// <summary>
    /// Each Vector4 holds a cluster centre in xyz and a radius in w; a cluster gets
    /// particlesPerRadius times w particles, truncated, so w 1.25 with 30 gives 37.
    /// </summary>
    void CreateStarField(Vector4[] posAndRadius, int particlesPerRadius = 10)
    {
        if (starFieldParticles != null) {
            Vector3 dist;

            int startParticleIndex = 0;
            int particleCount = 0;
            int maxParticles = 0;

            foreach (Vector4 particle in posAndRadius) {
                maxParticles += (int)(particlesPerRadius * particle.w);
            }

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[maxParticles];

            // Emits first, then reads the live particles back, so the array holds real particles
            // whose positions are overwritten below.
            starFieldParticles.Emit(maxParticles);
            starFieldParticles.GetParticles(particles);

            foreach (Vector4 particle in posAndRadius) {
                particleCount = (int)(particlesPerRadius * particle.w);

                for(int j = 0; j < particleCount; j++) {
                    dist = UnityEngine.Random.insideUnitSphere;
                    // Points in the left part of the sphere are folded right: x = -0.8 with a
                    // factor of -0.5 becomes 0.4.
                    if (dist.x < -0.5) {
                        dist = Vector3.Scale(dist, new Vector3(UnityEngine.Random.Range(-1.0f, 0.0f), 1, 1));
                    }
                    dist *= particle.w;

                    particles[startParticleIndex + j].position = new Vector3(particle.x, particle.y, particle.z) + dist;
                    // Rotation is random up to the system's start rotation and size is random from
                    // 0.01 to its start size.
                    particles[startParticleIndex + j].rotation = UnityEngine.Random.Range(0f, starFieldParticles.startRotation);
                    particles[startParticleIndex + j].size = UnityEngine.Random.Range(0.01f, starFieldParticles.startSize);
                }
                startParticleIndex += particleCount;
            }

            starFieldParticles.SetParticles(particles, maxParticles);
        }
    }

    /// <summary>
    /// Adds a lock for each constellation except the last whose requirement exceeds the completed
    /// objectives, placing it at the next constellation's lockPosition with the required count on
    /// its first child; each call adds new locks.
    /// </summary>
    public void DisplayConstellationLock()
    {
        if (constellations.Length > 1) { //don't display lock for constellations w/o required objectives
            for (int i = 0; i < constellations.Length - 1; i++) {
                if (constellations[i].requiredObjectives > objectivesCompleted) {
                    Transform lockIcon = (Transform)Instantiate(constellationLock);
                    lockIcon.SetParent(transform);
                    lockIcon.localPosition = constellations[i + 1].lockPosition;
                    lockIcon.GetChild(0).GetComponent<TextMesh>().text = constellations[i].requiredObjectives.ToString();
                }
            }
        }


        // The template is hidden so only the clones show.
        constellationLock.gameObject.SetActive(false);
    }

    void StartLevel()
    {
        //only for player movement from map to level -- disable ping while we're heading into level
        TogglePing(false);
    }

    public void EnableLevelButtons()
    {
        // Buttons are enabled only on points that received one in AddLevelButton.
        for (int i = 0; i < levelMapPoints.Count; i++) {
            if (levelMapPoints[i].button != null) {
                levelMapPoints[i].button.enabled = true;
            }
        }

        // Showing the ping also refocuses the camera.
        TogglePing(true);
    }

    public void DisableLevelButtons()
    {
        for (int i = 0; i < levelMapPoints.Count; i++) {
            if (levelMapPoints[i].button != null) {
                levelMapPoints[i].button.enabled = false;
            }
        }

        // Hiding the ping doesn't move the camera.
        TogglePing(false);
    }

    /// <summary>
    /// Toggles the ping and zooms camera to player level/pint - defaults to on.
    /// </summary>
    public void TogglePing(bool on = true)
    {
        // pingObj is null until Start assigns it, yet turning on still asks the zoom controller to
        // focus.
        if (pingObj != null) {
            pingObj.gameObject.SetActive(on);
        }

        if (on) {
            zoomController.FocusOnPing();
        }
    }
    /// <summary>
    /// Returns the first point with this level ID, or null; decorative stars have levelID 0, so
    /// asking for 0 returns the first of them.
    /// </summary>
    public LevelMapPoint GetLevelMapPoint(int levelId)
    {
        for (int i = 0; i < levelMapPoints.Count; i++) {
            if (levelMapPoints[i].levelID == levelId) {
                return levelMapPoints[i];
            }
        }

        return null;
    }

    public int GetLevelMapPointIndex(int levelId)
    {
        int count = levelMapPoints.Count;

        // Only searches when levelId is at most the number of points; with 12 points, a levelId of
        // 15 returns -1 without scanning.
        if (levelId <= count) {
            for(int i = 0; i < count; i++) {
                if (levelMapPoints[i].levelID == levelId) {
                    return i;
                }
            }
        }

        return -1;
    }
}
