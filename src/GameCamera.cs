/*
 * Moves a camera rig forward along world Z at a smoothed speed and slides it sideways to follow
 * the player's horizontal viewport position. In bonus stages it yaws the rig and narrows the main
 * field of view instead. Awake caches the main camera and copies its projection to the two extra
 * cameras. It also adjusts height and widths for the screen aspect, extracts frustum planes, and
 * subscribes to stage, player, intro and settings events, which OnDestroy removes. Those events
 * set the target speed, smoothing time and speed multiplier that Update reads. The query methods
 * test points against the frustum planes or the box Update rebuilds, or clamp positions to the
 * screen.
 */
using UnityEngine;

/// <summary>
/// Sterowanie kamera na gameplayu
/// </summary>
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently woken instance.
    /// </summary>
    public static GameCamera singleton;

	public float Speed;
    public float _GameOverSpeed = 0.0f;
    public float _GameOverSmoothTime = 1.0f;
    public float _IntroSmoothTime = 3.0f;
    /// <summary>
    /// Scales all forward motion and the measured speed; set from the difficulty level in
    /// EvStartGame and 1 until then.
    /// </summary>
    private float m_fSpeedMultiplier = 1.0f;
    /// <summary>
    /// Smoothing time SmoothDamp uses to move the current speed toward the target; replaced by
    /// SetScrollSpeed, EvGameOver and EvIntroFlightFinished.
    /// </summary>
    private float m_fSmoothTime = 1.0f;

    public float LevelWidth;
    /// <summary>
    /// The visibility box is centred at the rig position plus offset, with range as half-extents.
    /// For example, rig at (0,0,10) gives x from -7.5 to 7.5 and z from 6 to 18 before aspect
    /// scaling.
    /// </summary>
    public Vector3 offset = new Vector3(0, 0, 2);
    public Vector3 range = new Vector3(7.5f, 2.5f, 6);

    private float m_fFovChangeSmoothTime = 0.5f;

    public float _BonusRotationSpeed = 20.0f;
    public float _BonusRotationMargin = 0.25f;
    public float _BonusMinFovMultiplier = 0.7f;

    public Camera _BulletsCamera;
    public Camera _CubeFontsCamera;
    public Transform _Pivot;
    public GameObject _StartChmuryPrefab;
    public Vector3 _StartCloudsOffset;

    /// <summary>
    /// Rig Z rounded by DistanceToFastPos, refreshed on both Update paths.
    /// </summary>
    [HideInInspector]
    public int fast_pos;

    /// <summary>
    /// Up to four planes: those whose normals lie mostly along Z, plus side planes loosened by one
    /// unit. The wide set keeps only the first two Z-facing planes.
    /// </summary>
    private Plane[] frustrumPlanes;
    private Plane[] wideFrustrumPlanes;
    /// <summary>
    /// Rig Z at Awake. The planes are computed once, so IsInsideFrustrum shifts points back by how
    /// far the rig has moved since then.
    /// </summary>
    private float frustrumOffset;
    private Camera mainCamera;
    private Plane mainPlane;
    /// <summary>
    /// Static so the static CameraPosition property can reach it.
    /// </summary>
    private static Transform mainCameraTransform;

    /// <summary>
    /// World velocity of the rig, written only on the scrolling path of Update.
    /// </summary>
    public static Vector3 scrollSpeed = Vector3.zero;

    public Vector3 PivotPosition { get { return _Pivot.position; } }

    public Vector3 Position { get { return m_COTransform.position; } set { m_COTransform.position = value; } }

    public Vector3 LocalPosition { get { return m_COTransform.localPosition; } set { m_COTransform.localPosition = value; } }

    /// <summary>
    /// Equals Position while scrolling. During game over it keeps advancing at the scroll speed
    /// even though the rig itself is no longer driven forward.
    /// </summary>
    public Vector3 PositionPrzyklejona { get { return m_vPrzyklejonaPosition; } }

    public Quaternion Rotation { get { return m_COTransform.rotation; } }

    public Quaternion InverseRotation { get { return m_qInverseRotation; } }

    public static Vector3 CameraPosition { get { return mainCameraTransform.position; } set { mainCameraTransform.position = value; } }

    public Camera MainCamera { get { return mainCamera; } }

    public Transform MainCameraTransform { get { return mainCameraTransform; } }

    /// <summary>
    /// Current speed eases toward m_fTargetSpeed; m_fAccel is the velocity state SmoothDamp keeps
    /// between frames.
    /// </summary>
    private float m_fCurrentSpeed;
    private float m_fAccel;
    public float m_fTargetSpeed;
    /// <summary>
    /// Box corners rebuilt at the end of each scrolling Update from position, offset and range.
    /// </summary>
    private Vector3 m_vBoxMin;
    private Vector3 m_vBoxMax;
    private Vector2 m_vScreenSize;
    /// <summary>
    /// Last position on the non-scrolling path, used to measure how fast something else is moving
    /// the rig.
    /// </summary>
    private Vector3 m_vPrevPosition;
    private Vector3 m_vPrzyklejonaPosition;
    /// <summary>
    /// m_fStartFOV is the main camera's field of view at Awake and the value the target returns to.
    /// m_fFovChangeVelocity is SmoothDamp state.
    /// </summary>
    private float m_fStartFOV;
    private float m_fTargetFOV;
    private float m_fFovChangeVelocity;
    private Transform m_COTransform;
    private Quaternion m_qInverseRotation;
    /// <summary>
    /// Counter that numbers screenshot files.
    /// </summary>
    private int camera_licznik;

	//--------------------------------------
	void Awake ()
    {
        // Both start at Speed, so there is no ramp-up on the first frame.
        m_fCurrentSpeed = m_fTargetSpeed = Speed;

        singleton = this;
        
        m_COTransform = transform;

        // Without an assigned pivot, PivotPosition reports the rig's own position.
        if (!_Pivot)
        {
            _Pivot = m_COTransform;
        }

        m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);

        mainCamera = Camera.main;
        mainCameraTransform = mainCamera.transform;
        mainPlane = new Plane(Vector3.up, Vector3.zero);

		// Equals 1 when width/height is 0.75. For a 9:16 screen, 0.75/0.5625 gives about 1.333, so
		// the camera rises by 0.333*5 ≈ 1.67. LevelWidth then grows by about 1.78, and range x and
		// z by 1.333.
		float aspectMul = 0.75f / ((float)Screen.width / (float)Screen.height);

		// The extra cameras copy the main projection so their content lines up with it; Update
		// later keeps only the bullets camera's field of view in sync.
		_BulletsCamera.fieldOfView = mainCamera.fieldOfView;
		_BulletsCamera.nearClipPlane = mainCamera.nearClipPlane;
		_BulletsCamera.farClipPlane = mainCamera.farClipPlane;

		_CubeFontsCamera.fieldOfView = mainCamera.fieldOfView;
		_CubeFontsCamera.nearClipPlane = mainCamera.nearClipPlane;
		_CubeFontsCamera.farClipPlane = mainCamera.farClipPlane;

	    m_fStartFOV = mainCamera.fieldOfView;
	    m_fTargetFOV = m_fStartFOV;

		Vector3 pos = mainCameraTransform.position;
		pos.y += (aspectMul - 1) * (5);
		mainCameraTransform.position = pos;

		LevelWidth *= aspectMul * aspectMul;
		range.x *= aspectMul;
		range.z *= aspectMul;

        // Screen size for FixPopupVelocity, replaced when the resolution changes.
        m_vScreenSize = new Vector2(GameSettings.Width, GameSettings.Height);
        
        // Outside stage 0 the component stays disabled until EvStartGame enables it.
        enabled = (GameSettings.SelectedStage == 0) || (Application.loadedLevelName == "Stage_0");

        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
        frustrumPlanes = new Plane[4];
        wideFrustrumPlanes = new Plane[2];

        int i = 0;
        int j = 0;
        foreach (Plane p in planes)
        {
            // Planes whose normals point mostly along ±Z go into both arrays, up to four and two.
            float dot = Vector3.Dot(p.normal, Vector3.forward);
            if (Mathf.Abs(dot) > 0.5f)
            {
                if (i < 4)
                {
                    frustrumPlanes[i++] = p;
                }
                if (j < 2)
                {
                    wideFrustrumPlanes[j++] = p;
                }
            }
            else
            {
                // Planes mostly along ±X go only into the narrow set. Adding 1 to distance raises
                // every point's signed distance by one, which moves the plane one unit against its
                // normal. Planes matching neither axis are dropped.
                dot = Vector3.Dot(p.normal, Vector3.right);
                if (Mathf.Abs(dot) > 0.5f)
                {
                    if (i < 4)
                    {
                        frustrumPlanes[i] = p;
                        frustrumPlanes[i].distance += 1f;
                        ++i;
                    }
                }
            }
        }

        // Records the rig Z that the cached planes correspond to.
        frustrumOffset = m_COTransform.position.z;
        Stage.EventStartGame += EvStartGame;
        Stage.EventGameOver += EvGameOver;
		// Completing the game uses the same slow-down handler as game over.
		Stage.EventGameCompleted += EvGameOver;
		Stage.EventQuitGame += EvQuitGame;
        Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
        Intro.EventIntroStarted += EvIntroStarted;
        Intro.EventIntroFlightFinished += EvIntroFlightFinished;
        Intro.EventIntroFlyInto += EvIntroFlyInto;
        GameSettings.EventResolutionChanged += EvResolutionChanged;

        //Chmury startowe
        if (_StartChmuryPrefab)
        {
            // The start prefab becomes a child at _StartCloudsOffset with identity world rotation,
            // so it moves with the rig.
            GameObject chmury = Instantiate(_StartChmuryPrefab) as GameObject;
            chmury.transform.parent = transform;
            chmury.transform.localPosition = _StartCloudsOffset;
            chmury.transform.rotation = Quaternion.identity;
        }
	}
	
    private void Grab()
    {
        // Zero-padded counter gives grab_0000.png, grab_0001.png and so on. The capture is taken
        // at twice the screen resolution.
        string fileName = "grab_" + camera_licznik.ToString("0000") + ".png";
        ++camera_licznik;
        Application.CaptureScreenshot(fileName, 2);
    }

    private void OnDestroy()
    {
        // Removes exactly the handlers Awake added, so the static events keep no reference to a
        // destroyed rig.
        Stage.EventStartGame -= EvStartGame;
        Stage.EventGameOver -= EvGameOver; 
		Stage.EventGameCompleted -= EvGameOver; 
		Stage.EventQuitGame -= EvQuitGame; 
        Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;
        Intro.EventIntroStarted -= EvIntroStarted;
        Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
        Intro.EventIntroFlyInto -= EvIntroFlyInto;
        GameSettings.EventResolutionChanged -= EvResolutionChanged;
    }
	
    private void Update()
    {        
        // The player's viewport x and y run 0 to 1 across the visible screen and drive both
        // sideways follow and bonus rotation and field of view.
        Vector3 screenPos = mainCamera.WorldToViewportPoint(Player.singleton.Position);
        float x = screenPos.x;
        float y = screenPos.y;
        float deltaTime = Time.deltaTime;

        // pod tunelem
        if (Stage.singleton._BonusStage)
        {
            // Higher on screen means narrower. With start 60 and multiplier 0.7, y = 0.5 gives 60
            // * 0.85 = 51. Lerp clamps y outside 0..1.
            m_fTargetFOV = m_fStartFOV * Mathf.Lerp(1f, _BonusMinFovMultiplier, y);

            float fov = mainCamera.fieldOfView;
            fov = Mathf.SmoothDamp(fov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime);
            // Only the bullets camera follows; the cube-font camera keeps its Awake value.
            mainCamera.fieldOfView = _BulletsCamera.fieldOfView = fov;
            
        }
        else if (Mathf.Abs(m_fTargetFOV - m_fStartFOV) > 0.01f || Mathf.Abs(m_fTargetFOV - mainCamera.fieldOfView) > 0.01f)
        {
            // powrot do normalnego FOV
            float fov = mainCamera.fieldOfView;

            // Outside bonus stages the view eases back toward m_fTargetFOV. A smooth time of 0.01
            // or less snaps instead.
            if (m_fFovChangeSmoothTime > 0.01f)
            {
                fov = Mathf.SmoothDamp(fov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime);
            }
            else
            {
                fov = m_fTargetFOV;
            }
            mainCamera.fieldOfView = _BulletsCamera.fieldOfView = fov;
        }

        // Before the stage starts, or while the player flies into a bonus stage, Update does not
        // drive the rig forward; it measures the rig's own movement.
        if (!Stage.singleton.isStarted() || (Stage.singleton._BonusStage && Player.singleton.IsFlyingInto))
        {
            if (deltaTime > float.Epsilon)
            {
                // Dividing by the multiplier keeps the reading comparable with unscaled speeds.
                // Moving 0.09 in 0.016 s at multiplier 1 gives 5.625, which is kept; readings
                // outside 5 to 6 are ignored.
                float newSpeed = (Position.z - m_vPrevPosition.z) / (m_fSpeedMultiplier * deltaTime);
                if (newSpeed > 5.0f && newSpeed < 6.0f)
                {
                    m_fCurrentSpeed = newSpeed;
                }
            }

            m_vPrevPosition = Position;
            fast_pos = DistanceToFastPos(Position.z);

            if (Stage.singleton.isGameOver())
            {
                // During game over this tracked position keeps moving at the last speed while the
                // rig is not advanced here.
                m_vPrzyklejonaPosition += Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier * deltaTime);
            }

            screenPos = LocalPosition;
            if (!Stage.singleton._BonusStage)
            {
                // Sideways follow grows with FlyingIntoNormalizedTime. With LevelWidth 4 and x =
                // 0.75, Lerp gives 2, and halfway through the time gives 1.
                screenPos.x = Mathf.Lerp(-LevelWidth, LevelWidth, x) * Player.singleton.FlyingIntoNormalizedTime;
            }
            LocalPosition = screenPos;

            // Returning here skips the speed smoothing, box rebuild, inverse-rotation update and
            // field-of-view reset below.
            return;
        }

        // Moves along world Z, whatever the rig's yaw.
        Position += Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier * deltaTime);
        m_vPrzyklejonaPosition = Position;

        screenPos = LocalPosition;
        // po jakiej odleglosci mamy 1 fast point
        fast_pos = DistanceToFastPos(Position.z);

        if (WrecksManager.singleton)
            WrecksManager.singleton.AddDistance((m_fCurrentSpeed * m_fSpeedMultiplier) * deltaTime);

        scrollSpeed = Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier);
        // side x lerp
        if (Stage.singleton._BonusStage)
        {
            // Maps x from 0..1 onto +1..-1, with a dead zone of _BonusRotationMargin around the
            // centre. With margin 0.25 and x = 0.1, rotHor is 0.8, rescaled to (0.8-0.25)/0.75 ≈
            // 0.733, giving about 14.7 degrees per second at speed 20.
            float rotHor = -x * 2.0f + 1.0f;

            if (Mathf.Abs(rotHor) > _BonusRotationMargin)
            {
                float sign = Mathf.Sign(rotHor);
                rotHor = (Mathf.Abs(rotHor) - _BonusRotationMargin) / (1f - _BonusRotationMargin);

                float val = sign * rotHor * deltaTime;
                val *= _BonusRotationSpeed;

                m_COTransform.rotation *= Quaternion.Euler(0.0f, val, 0.0f);
            }
        }
        else
        {
            // x = 0 puts the rig at -LevelWidth and x = 1 at +LevelWidth, in local space.
            screenPos.x = Mathf.Lerp(-LevelWidth, LevelWidth, x);
        }

        LocalPosition = screenPos;

        // Smoothing after the move means the new speed applies from the next frame.
        m_fCurrentSpeed = Mathf.SmoothDamp(m_fCurrentSpeed, m_fTargetSpeed, ref m_fAccel, m_fSmoothTime);

        // The box follows this frame's position; IsInsideBox and IsBehindPlayer use it until the
        // next scrolling Update.
        m_vBoxMin = m_COTransform.position + offset - range;
        m_vBoxMax = m_COTransform.position + offset + range;

        m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);

        // Reset each scrolling frame, so a narrower field of view holds only while SetFov is
        // called every frame.
        m_fTargetFOV = m_fStartFOV;
    }

    public int DistanceToFastPos(float distance)
    {
        // Rounds to the nearest integer; 12.6 gives 13.
        return Mathf.RoundToInt(distance * 1f);
    }

    /// <summary>
    /// Treats everything as visible in bonus stages and as hidden before the planes exist. The
    /// point is shifted back by the rig's Z travel since Awake. For example, with the rig moved
    /// from 0 to 100, z = 105 is tested as 5. The point fails if it lies more than radius behind
    /// any plane.
    /// </summary>
    public bool IsInsideFrustrum(Vector3 point, float radius = 0, bool wide = false)
    {
        // W etapie bonusowym zawsze wszystko jest widziane
        if (Stage.singleton._BonusStage)
        {
            return true;
        }

        if (frustrumPlanes == null || wideFrustrumPlanes == null)
        {
            return false;
        }

        bool result = true;
        float offset = m_COTransform.position.z - frustrumOffset;
        point.z -= offset;

        var planes = frustrumPlanes;
        if (wide)
        {
            planes = wideFrustrumPlanes;
        }

        foreach (Plane p in planes)
        {
            if (p.GetDistanceToPoint(point) < -radius)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public bool IsInsideBox(Vector3 point, float radius)
    {
        // Sprawdz Z
        if (point.z > m_vBoxMax.z + radius || point.z < m_vBoxMin.z - radius)
        {
            return false;
        }

        // Sprawdz X
        if (point.x < m_vBoxMin.x - radius || point.x > m_vBoxMax.x + radius)
        {
            return false;
        }

        return true;
    }

    public bool IsBehindPlayer(Vector3 point, float radius)
    {
        // True only when the point lies more than radius below the box's minimum Z.
        if (point.z < m_vBoxMin.z - radius)
        {
            return true;
        }

        return false;
    }

    public Vector3 GetMainPlanePosition(Vector3 pos)
    {
        // Extends the line from the camera through pos down to y = 0. With the camera at (0,10,0)
        // and pos (0,5,5), t ≈ 7.07, giving (0,0,10).
        Vector3 rayDir = (pos - mainCameraTransform.position).normalized;
        float t = -pos.y / rayDir.y;
        return pos + rayDir * t;
    }

    public Vector3 ClampScreenPosition(Vector3 pos)
    {
        return ClampScreenPosition(pos, 0.02f);
    }

    public Vector3 ClampScreenPosition(Vector3 pos, float margin)
    {
        // Projects onto y = 0 as GetMainPlanePosition does. The point is then clamped in screen
        // space and mapped back with its original depth.
        Vector3 rayDir = (pos - mainCameraTransform.position).normalized;
        float t = -pos.y / rayDir.y;
        Vector3 actualPos = pos + rayDir * t;

        Vector3 horizon = mainCamera.WorldToScreenPoint(actualPos);
		// The horizontal limits are ResizeViewport's left and right, inset by margin times its
		// width. The vertical limits are inset from GameSettings.Height; with height 1000 and the
		// default 0.02 they are 20 to 980.
		float rw = ResizeViewport.Width * margin;
        horizon.x = Mathf.Clamp(horizon.x, ResizeViewport.Left + rw, ResizeViewport.Right - rw);
		horizon.y = Mathf.Clamp(horizon.y, GameSettings.Height * margin, GameSettings.Height * (1f - margin));
        actualPos = mainCamera.ScreenToWorldPoint(horizon);

        return actualPos;
    }

    public Vector3 FixPopupVelocity(Vector3 position, Vector3 velocity, float margin)
    {
        Vector3 newVelocity = velocity;

        Vector3 horizon = mainCamera.WorldToScreenPoint(position);
        // Flips x velocity only when the point sits within the margin of the left or right edge
        // and is moving outward. With width 1000 and margin 0.1, that is x ≤ 100 with negative
        // velocity.
        if ((horizon.x <= m_vScreenSize.x * margin && velocity.x < 0) || (horizon.x >= m_vScreenSize.x * (1 - margin) && velocity.x > 0))
        {
            newVelocity.x *= -1;
        }

		// Near the bottom edge, negative z velocity is reflected; the top edge is not checked.
		if (horizon.y <= m_vScreenSize.y * margin && velocity.z < 0)
		{
			newVelocity.z *= -1;
		}

        return newVelocity;
    }

    // MessageCenter
    private void SetScrollSpeed(float[] param)
    {
        // The array must hold at least two values: speed, then smoothing time.
        SetScrollSpeed(param[0], param[1]);
    }

    private void SetScrollSpeed(float speed, float smoothTime = 1)
    {
        // The change takes effect gradually, since Update smooths the current speed toward this
        // target.
        m_fTargetSpeed = speed;
        m_fSmoothTime = smoothTime;
    }

    public void AddScrollSpeed(float add)
    {
        m_fTargetSpeed += add;
        // Target speed stays within 0 to twice the stage's speed.
        m_fTargetSpeed = Mathf.Clamp(m_fTargetSpeed, 0.0f, Speed * 2.0f);
    }

    /// <summary>
    /// Switches the three cameras and passes the same flag to Util.EnableGameObject for three named
    /// objects.
    /// </summary>
    public void EnableCameras(bool bEnable = true)
    {
        mainCamera.enabled = bEnable;
        _BulletsCamera.enabled = bEnable;
        _CubeFontsCamera.enabled = bEnable;
        Util.EnableGameObject("Wave", bEnable);
        Util.EnableGameObject("Bkg", bEnable);
        Util.EnableGameObject("Terrain", bEnable);
    }

    public void SetFov(float fTargetFOV, float fTime, float fSmoothTime)
    {
        // The request is the fraction fTime of the way from the start field of view to fTargetFOV.
        // It is accepted only if it is not wider than the current target, so within a frame the
        // narrowest request wins. With start 60, target 40 and time 0.5, it asks for 50.
        float fNewTargetFOV = Mathf.Lerp(m_fStartFOV, fTargetFOV, fTime);
        if (fNewTargetFOV <= (m_fTargetFOV + float.Epsilon))
        {
            m_fTargetFOV = fNewTargetFOV;
            m_fFovChangeSmoothTime = fSmoothTime;
        }

    }

    private void EvStartGame()
    {
        var difficultyLevel = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
        // Starts scrolling at the difficulty's scroll multiplier; enabling here covers stages that
        // Awake left disabled.
        m_fSpeedMultiplier = difficultyLevel.scrollMultiplier;
        enabled = true;
    }

    private void EvQuitGame()
    {
        EnableCameras(false);
    }

    private void EvGameOver()
    {
        // Restores normal time, then eases the speed toward _GameOverSpeed over
        // _GameOverSmoothTime; the defaults bring the rig to rest over about one second.
        Time.timeScale = 1.0f;

        m_fTargetSpeed = _GameOverSpeed;
        m_fSmoothTime = _GameOverSmoothTime;
    }

    private void EvEndAnimFlyIntoStage()
    {
    }

    // IntroActions
    private void EvIntroStarted()
    {
    }

    private void EvIntroFlyInto()
    {
    }

    private void EvIntroFlightFinished()
    {
        // After the intro flight, speed changes are smoothed more slowly and the stage is switched
        // on.
        m_fSmoothTime = _IntroSmoothTime;
        Stage.singleton.enabled = true;
    }

    private void EvResolutionChanged(int nWidth, int nHeight, float fDPI)
    {
        m_vScreenSize = new Vector2(nWidth, nHeight);
    }

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
	    // Range holds half-extents, so the cube is drawn at twice its size.
	    Gizmos.DrawWireCube(transform.position + offset, range*2);
	}
}
