/*
 * Keeps the attached orthographic camera matched to the screen, in virtual units from
 * PlayerInfo.ScreenToVirtual. It centres the view on half the screen size and installs its own
 * orthographic projection. RepaintAll is the entry point: Start calls it, and FixedUpdate calls it
 * again when the orientation changes. It runs UpdateSpriteCamera, which sets the position,
 * orthographicSize, projection and anchors in that order, and then notifies the other
 * IGameViewChanged children. Static helpers forward to the singleton instance's camera. Coroutines
 * capture the screen into a Texture2D through temporary render textures.
 */
using ValneZo;
using UnityEngine;
using System.Collections;
using System;
using ValneZo.Input;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;

/// <summary>
/// RequireComponent makes Unity add a Camera next to this component, which the inherited camera
/// property read throughout this class depends on.
/// </summary>
[RequireComponent(typeof(Camera))]
[ExcludeFromHandlerList]
public class SpriteCamera : SingletonMonoBehaviour<SpriteCamera>,
    IColorable,
    IGameViewChanged,
    ISizable {
        
        /// <summary>
        /// Callback Functions
        /// </summary>
        public event System.Action<SpriteCamera> onAnchorsUpdated;

        /// <summary>
        /// The color is the camera's background color.
        /// </summary>
        public Color color {
            get {
                return camera.backgroundColor;
            }
            set {
                camera.backgroundColor = value;
            }
        }

        /// <summary>
        /// The four low-resolution limits, the mode in _isUseLowResolution and
        /// _lowResolutionDevices are only read by isLowResolution and CopySettings. Their meaning
        /// is decided inside SpriteCameraSettings.CheckIfIsLowResolution.
        /// </summary>
        [SerializeField]
        private int _maxLowResolutionSingleSide;

        [SerializeField]
        private int _maxLowResolutionLongSide;

        [SerializeField]
        private int _maxLowResolutionShortSide;

        [SerializeField]
        private int _maxLowResolutionDPI;
        
        [SerializeField]
        private SpriteCameraSettings.LowResolutionSetting _isUseLowResolution;

        [SerializeField]
        private int _lowResolutionDevices;

        /// <summary>
        /// These upscale settings reach SpriteCameraSettings.UpscaleHiResScreenAnchors through
        /// upscaleAnchors, together with the current size. The defaults are 200 DPI and 2048 by
        /// 1536.
        /// </summary>
        [SerializeField]
        private bool _upscaleHiResScreenAnchors = false;

        [SerializeField]
        private int _upscaleHiResScreenAnchorMinDPI = 200;

        [SerializeField]
        private int _upscaleHiResScreenAnchorMinLongSide = 2048;

        [SerializeField]
        private int _upscaleHiResScreenAnchorMinShortSide = 1536;

        /// <summary>
        /// The Inspector default of 480 by 320 only lasts until Start calls RepaintAll, which
        /// stores the converted screen size here.
        /// </summary>
        [SerializeField]
        private Vector2 _size = new Vector2(480, 320);
        
        /// <summary>
        /// Holds the bottom-left corner of the view relative to the camera centre. RepaintAll sets
        /// it to minus half the size, so a 480 by 320 view gives (-240, -160).
        /// </summary>
        [SerializeField]
        private Vector3 _offset = Vector3.zero;

        /// <summary>
        /// When false, UpdateSpriteCamera leaves transform.localPosition alone, and only the size,
        /// projection and anchors follow the screen.
        /// </summary>
        [SerializeField]
        private bool _isUpdatePosition = true;

        /// <summary>
        /// Holds the last matrix built by UpdateProjection before it is assigned to the camera.
        /// </summary>
        private Matrix4x4 _proj;

        /// <summary>
        /// Static, so it is shared by every SpriteCamera. Start seeds it and FixedUpdate compares
        /// against it.
        /// </summary>
        private static ScreenOrientation _currentScreenOrientation;

        public Vector2 size
        {
            get { return _size; }
            set {
                // The setter only stores the value. Changing size does not move the camera or its
                // anchors until UpdateSpriteCamera or UpdateAnchors runs.
                if (_size != value) {
                    _size = value;
                }
            }
        }

        public Vector3 offset {
            get {
                return _offset;
            }
            set {
                if (_offset != value) {
                    _offset = value;
                }
            }
        }

        /// <summary>
        /// Returns the same stored _offset as offset, with no further adjustment.
        /// </summary>
        public Vector3 actualOffset {
            get {
                return _offset;
            }
        }
        
        /// <summary>
        /// localPosition, localEulerAngles and localScale read and write the transform directly.
        /// </summary>
        public Vector3 localPosition 
        {
    		get { return transform.localPosition; }
    		set { transform.localPosition = value; }
        }
    
        public Vector3 localEulerAngles 
        {
        	get { return transform.localEulerAngles; }
        	set { transform.localEulerAngles = value; }
        }
    
        public Vector3 localScale 
        {
        	get { return transform.localScale; }
        	set { transform.localScale = value; }
        }

        public int lowResolutionDevices {            
            get { return _lowResolutionDevices; }
            set { _lowResolutionDevices = value; }
        }

        /// <summary>
        /// Copies the serialized low-resolution, upscale and position flags into the given
        /// settings, but not _size or _offset. A null settings argument throws a
        /// NullReferenceException on the first assignment.
        /// </summary>
        public void CopySettings(SpriteCameraSettings settings) {
            settings.maxLowResolutionSingleSide = _maxLowResolutionSingleSide;
            settings.maxLowResolutionLongSide = _maxLowResolutionLongSide;
            settings.maxLowResolutionShortSide = _maxLowResolutionShortSide;
            settings.maxLowResolutionDPI = _maxLowResolutionDPI;
            settings.isUseLowResolution = _isUseLowResolution;
            settings.lowResolutionDevices = _lowResolutionDevices;
            settings.upscaleHiResScreenAnchors = _upscaleHiResScreenAnchors;
            settings.upscaleHiResScreenAnchorMinDPI = _upscaleHiResScreenAnchorMinDPI;
            settings.upscaleHiResScreenAnchorMinLongSide = _upscaleHiResScreenAnchorMinLongSide;
            settings.upscaleHiResScreenAnchorMinShortSide = _upscaleHiResScreenAnchorMinShortSide;
            settings.isUpdatePosition = _isUpdatePosition;
        }

		public bool IsUpdatePosition
        {
            get { return _isUpdatePosition; }
            set { _isUpdatePosition = value; }
        }
		
        public bool isLowResolution {
            get {
                // Recomputed on every read from the serialized limits. It does not depend on the
                // current size.
                return SpriteCameraSettings.CheckIfIsLowResolution(_isUseLowResolution, _maxLowResolutionDPI, _maxLowResolutionSingleSide, _maxLowResolutionLongSide, _maxLowResolutionShortSide, lowResolutionDevices);
            }
        }

        public bool upscaleAnchors {
            get {
                // Depends on the current size, so its result changes after each RepaintAll.
                return SpriteCameraSettings.UpscaleHiResScreenAnchors(size, _upscaleHiResScreenAnchors, _upscaleHiResScreenAnchorMinDPI, _upscaleHiResScreenAnchorMinLongSide, _upscaleHiResScreenAnchorMinShortSide);
            }
        }

        public float upscaleFactor {
            get {
                return SpriteCameraSettings.CalculateUpscaleFactor(size);
            }
        }

        public Vector2 screenSize
        {
            // screenSize and screenOffset pass the stored values through
            // PlayerInfo.ScreenToVirtual on every read. Nothing is cached.
            get { return PlayerInfo.ScreenToVirtual(size); }
        }

        public Vector2 screenOffset
        {
            get { return PlayerInfo.ScreenToVirtual(offset); }
        }
        
        public override void Awake() {
            base.Awake();
        }
        
		public void Start() {
            // A perspective camera would ignore orthographicSize, so the camera is forced to
            // orthographic mode with a warning.
            if (!camera.isOrthoGraphic) {
                Debug.LogWarning("SpriteCamera needs to be orthographic!");
                camera.isOrthoGraphic = true;
            }

            // Recording the orientation before the first repaint keeps FixedUpdate from repainting
            // a second time for the same orientation.
            _currentScreenOrientation = Screen.orientation;
            
            RepaintAll();
        }

        /**
         * Handle sprite camera recalculation when the screen orientation changes.
         */
        public void FixedUpdate()
        {
            // Only an orientation change is detected here, and only on the next physics step. A
            // change in resolution at the same orientation does not trigger a repaint.
            if (Screen.orientation != _currentScreenOrientation)
            {
                _currentScreenOrientation = Screen.orientation;

                RepaintAll();
            }
        }

        public void RepaintAll()
        {
            // Reads the raw pixel size and converts it. For a converted size of 480 by 320, the
            // offset passed on is (-240, -160).
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            screenSize = PlayerInfo.ScreenToVirtual(screenSize);
            RepaintAll(screenSize, new Vector3(-screenSize.x/2, -screenSize.y/2));
        }

        public void RepaintAll(Vector2 screenSize)
        {
            // Takes a raw screen size and converts it itself, so callers must not pass a value
            // that is already virtual.
            screenSize = PlayerInfo.ScreenToVirtual(screenSize);
            RepaintAll(screenSize, new Vector3(-screenSize.x/2, -screenSize.y/2));
        }

        public void RepaintAll(Vector2 screenSize, Vector3 offset) {
            // This overload expects a virtual size and offset and does no conversion. The camera
            // is updated before any child hears about the change.
            UpdateSpriteCamera(screenSize, offset);
            
            // notify all others
            IGameViewChanged[] gameViewChanged = gameObject.GetInterfaceComponentsInChildren<IGameViewChanged>(true);

            // The search includes inactive children. Skipping this component matters because it
            // also implements IGameViewChanged, and its handler would run UpdateSpriteCamera again
            // with a recomputed offset.
            for (int i = 0; i < gameViewChanged.Length; i++) {
                // skip self
                if (gameViewChanged[i] == this) {
                    continue;
                }

                // Children receive the virtual size, not the raw pixel size.
                gameViewChanged[i].OnGameViewPresetChanged(screenSize);
            }
        }

        private void UpdateSpriteCamera(Vector2 updatedSize, Vector2 updatedOffset) {
            // Size and offset are stored first because the later steps and the public properties
            // read them. updatedOffset is a Vector2, so the stored offset always ends up with z =
            // 0.
            size = updatedSize;
            offset = updatedOffset;

            // The camera sits at minus the offset. With offset (-240, -160) it moves to (240,
            // 160), so the parent's origin is the bottom-left corner of the view. The inequality
            // check avoids redundant transform writes.
            Vector3 screenOffset = -offset;
            if (IsUpdatePosition
             && transform.localPosition != screenOffset) {
                transform.localPosition = screenOffset;
            }

            // orthographicSize is half the view height, so 320 gives 160. It is kept in step even
            // though UpdateProjection then assigns a custom matrix.
            var cameraOrthographicSize = size.y/2.0f;
            if (camera.orthographicSize != cameraOrthographicSize) {
                camera.orthographicSize = cameraOrthographicSize;
            }

            // The projection is rebuilt before the anchors move, so the anchor callbacks see the
            // final camera.
            UpdateProjection(size, offset);
            UpdateAnchors(size, offset);
        }

		/// <summary>
		/// Re-places the anchors using the stored size and offset without touching the camera or
		/// its projection.
		/// </summary>
		public void UpdateAnchors() {
			UpdateAnchors(size, offset);
		}

        private void UpdateAnchors(Vector2 cameraSize, Vector2 cameraOffset) {
            // Every ScreenAnchor, including inactive ones, is positioned from the explicit size
            // and offset before any FlexibleAnchor runs.
            ScreenAnchor[] anchors = gameObject.GetComponentsInChildren<ScreenAnchor>(true);
			for(int i = 0; i < anchors.Length; i++) {
				anchors[i].UpdatePosition(cameraSize, cameraOffset);
            }
            
            List<FlexibleAnchor> anchorList = gameObject.GetComponentsInChildren<FlexibleAnchor>(true).ToList();

			// Flexible anchors update in ascending priority value. List.Sort is not stable, so
			// anchors with equal priority have no guaranteed order.
			anchorList.Sort((a, b) => a.priority.CompareTo(b.priority));

			anchorList.ForEach(anchor => anchor.UpdatePosition());

            // refresh the GUILayerManager, if any
            var guiLayerManager = GetComponent<GUILayerManager>();
            // Only a GUILayerManager on this same GameObject is refreshed, not one on a child, and
            // only after all anchors have moved.
            if (guiLayerManager != null) {
                guiLayerManager.Refresh();
            }

            // Subscribers are notified last, after the anchors and the GUI layer manager have been
            // updated.
            if (onAnchorsUpdated != null) {
                onAnchorsUpdated(this);
            }
        }

        public ScreenAnchor CreateAnchor() {
            // The new anchor keeps ScreenAnchor's default alignment, because neither this method
            // nor SetupAnchor sets its vertical or horizontal anchor.
            var anchorGameObject = new GameObject("Screen Anchor");
            ScreenAnchor anchor = anchorGameObject.AddComponent<ScreenAnchor>();
            return SetupAnchor(anchor);
        }

        public ScreenAnchor InstantiateAnchor(ScreenAnchor __anchorSource) {
            ScreenAnchor anchor =
                Instantiate(__anchorSource) as ScreenAnchor;
            return SetupAnchor(anchor);
        }

        /// <summary>
        /// The anchor stays inactive while it is reparented, reset to a zero local pose and
        /// positioned. It becomes active only once it sits at its final place.
        /// </summary>
        private ScreenAnchor SetupAnchor(ScreenAnchor anchor) {
            GameObjectUtility.SetActive(anchor.gameObject, false);

            anchor.transform.parent = transform;
            
            anchor.transform.localPosition = Vector3.zero;
            anchor.transform.localRotation = Quaternion.identity;
            anchor.UpdatePosition(size, offset);

            GameObjectUtility.SetActive(anchor.gameObject, true);
            return anchor;
        }

        /// <summary>
        /// Simply parents to all anchors and corrects orientation.
        /// </summary>
        public void MakeParent(Transform child) {
            // Assigning transform.parent keeps the world pose and rewrites the local values.
            // Saving the local pose first lets the child keep the same local position, rotation
            // and scale under the camera.
            Vector3 ___localPosition = child.localPosition;
            Quaternion ___localRotation = child.localRotation;
            Vector3 ___localScale = child.localScale;

            GameObjectUtility.SetActive(child.gameObject, false);
            child.parent = transform;
            child.localPosition = ___localPosition;
            child.localRotation = ___localRotation;
            child.localScale = ___localScale;
            
            // reset possibly wrong alignment after parenting!
            ScreenAnchor[] anchors = child.GetComponentsInChildren<ScreenAnchor>(true);
            // Only the ScreenAnchors inside the new child are repositioned here.
            for(int i = 0; i < anchors.Length; i++) {
                anchors[i].UpdatePosition(size, offset);
            }

            // Every FlexibleAnchor under the camera is updated, sorted by priority as in
            // UpdateAnchors. Unlike UpdateAnchors, this neither refreshes the GUILayerManager nor
            // raises onAnchorsUpdated.
            FlexibleAnchor[] __anchors = gameObject.GetComponentsInChildren<FlexibleAnchor>(true);
            List<FlexibleAnchor> anchorList = new List<FlexibleAnchor>(__anchors);

            anchorList.Sort(delegate(FlexibleAnchor __a, FlexibleAnchor __b) {
                return __a.priority.CompareTo(__b.priority);
            });
            
            for (int i = 0; i < anchorList.Count; i++) {
                anchorList[i].UpdatePosition();
            }

            GameObjectUtility.SetActive(child.gameObject, true);
        }

        public void MakeParentToAnchor(Transform child, ScreenAnchor.VerticalAnchor vertical, ScreenAnchor.HorizontalAnchor horizontal) {
            // Uses the first active anchor with the requested alignment. If none exists, a new
            // anchor is created with CreateAnchor, which keeps ScreenAnchor's default alignment.
            ScreenAnchor anchor = FindAnchor(vertical, horizontal);
            if (anchor == null) {
                anchor = CreateAnchor();
            }

            Vector3 ___localPosition = child.localPosition;
            Quaternion ___localRotation = child.localRotation;
            Vector3 ___localScale = child.localScale;

            // Unlike MakeParent, the child is not deactivated here and no anchors are recomputed.
            // The child only keeps its local pose under the anchor.
            child.parent = anchor.transform;
            child.localPosition = ___localPosition;
            child.localRotation = ___localRotation;
            child.localScale = ___localScale;
        }

        public ScreenAnchor FindAnchor(ScreenAnchor.VerticalAnchor vertical, ScreenAnchor.HorizontalAnchor horizontal) {
            // Without the includeInactive argument, inactive anchors are not searched. The first
            // match in hierarchy order wins, and null is returned if no anchor matches.
            ScreenAnchor[] anchors = GetComponentsInChildren<ScreenAnchor>();
            foreach (ScreenAnchor anchor in anchors) {
                if (anchor.horizontalAnchor == horizontal && anchor.verticalAnchor == vertical) {
                    return anchor;
                }
            }
            return null;
        }

        public void OnGameViewPresetChanged(Vector2 gameViewSize) {
            // keep prefabs cleared to avoid permeation to prefabs!
            hideFlags = HideFlags.DontSave;
            transform.hideFlags = HideFlags.DontSave;
            camera.hideFlags = HideFlags.DontSave;

            // Converts the raw game view size and centres the view. The offset is minus half the
            // converted size, the same result RepaintAll produces.
            UpdateSpriteCamera(PlayerInfo.ScreenToVirtual(gameViewSize), 
                               PlayerInfo.ScreenToVirtual(-gameViewSize / 2.0f));

            camera.hideFlags = HideFlags.None;
            transform.hideFlags = HideFlags.None;
            hideFlags = HideFlags.None;
        }

        protected void OnGameViewPresetCallbackComplete() {
            // The null list means nothing is collected. The call only walks the whole hierarchy
            // under this transform.
            ValidateChildren(transform, transform, null);
        }

        /**
         * Clips projection to be pixel slim. Hard clipping.
         */
        public void UpdateProjection(Vector2 size, Vector3 offset) 
        {
            // push pixel render offset by half a pixel on these platforms
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.XBOX360) 
            {
                // On the listed platforms the view shifts half a unit right and down. A 480 by 320
                // view with offset (-240, -160) becomes Ortho(-239.5, 240.5, -160.5, 159.5).
                offset.x += 0.5f;
                offset.y -= 0.5f;
            }

            // The clip planes come from the camera. Assigning projectionMatrix replaces the
            // projection Unity would derive from orthographicSize.
            _proj = Matrix4x4.Ortho(offset.x, offset.x + size.x, offset.y, offset.y + size.y, camera.nearClipPlane, camera.farClipPlane);
            camera.projectionMatrix = _proj;
        }

        /// <summary>
        /// Creates a list of children of __parent that are not pixel aligned relative to the root. Of course, only
        /// works for non rotated children.
        /// </summary>
        public void ValidateChildren(Transform __root, Transform __parent, List<Transform> __unaligned) {

            foreach (Transform child in __parent) {
                // A tagged child is skipped together with its whole subtree, because the continue
                // also bypasses the recursive call.
                if (child.CompareTag("NotPixelAligned")) {
                    continue;
                }

                // The child's position is taken in the root's local space, and the z difference is
                // ignored. A child at x 10.3 that snaps to 10 has a delta of 0.3, which exceeds
                // 0.1, so it is recorded.
                Vector3 target = __root.InverseTransformPoint(child.position);
                Vector3 snapRound = Support.SnapRound(target, 1.0f, 1.0f, 0.0f);
                Vector3 delta = target - snapRound;
                if (Mathf.Abs(delta.x) > 0.1f || Mathf.Abs(delta.y) > 0.1f) {
                    if (__unaligned != null ) {
                        // create a list of unaligned assets
                        __unaligned.Add(child);
                    }
                }
                
                // Recursion continues into every untagged child whether or not it is aligned, and
                // whether or not a list was given.
                ValidateChildren(__root, child, __unaligned);
            }
        }
        
        /// <summary>
        /// The camera takes 2 * responsibility: worldToCameraMatrix
        /// </summary>
        public static Matrix4x4 worldToCameraMatrix {
            get {
                // Reads from the singleton instance's camera. Assigning the setter makes Unity use
                // the given matrix until the camera's matrix is reset.
                return SingletonMonoBehaviour<SpriteCamera>.Instance.camera.worldToCameraMatrix;
            }
            set {
                SingletonMonoBehaviour<SpriteCamera>.Instance.camera.worldToCameraMatrix = value;
            }
        }
        
        /// <summary>
        /// The camera takes 2 * responsibility: cameraToWorldMatrix
        /// </summary>
        public static Matrix4x4 cameraToWorldMatrix {
            get {
                return SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cameraToWorldMatrix;
            }
        }
        
        /// <summary>
        /// Enhanced function. Possibly deprecated.
        /// </summary>
        public static Vector3 MainCameraWorldToScreenPoint(Vector3 position)
        {
            // a ScreenSpaceCameras might be available, therefore we use the main camera for conversion
            if (Camera.main != null) {
                // Camera.main, the camera tagged MainCamera, may not be this sprite camera. When
                // there is none, the input comes back unchanged, in world units.
                position = Camera.main.WorldToScreenPoint(position);
                // Unlike the static WorldToScreenPoint below, this result is converted to virtual
                // units.
                position = PlayerInfo.ScreenToVirtual(position);
            }
            
            return position;
        }
        
        /// <summary>
        /// Enhanced function. Possibly deprecated.
        /// </summary>
        public static Vector3 MainCameraWorldToViewportPoint(Vector3 position)
        {
            // a ScreenSpaceCameras might be available, therefore we use the main camera for conversion
            if (Camera.main != null) {
                // No virtual conversion is applied here, because viewport coordinates already run
                // from 0 to 1.
                position = Camera.main.WorldToViewportPoint(position);
            }
            
            return position;
        }
        
        /// <summary>
        /// Ambiguity assistant...
        /// </summary>
        public static Vector3 WorldToLocalPosition(Vector3 position)
        {
            // WorldToLocalPosition and LocalToWorldPosition convert through the singleton's
            // transform rather than its camera.
            return SingletonMonoBehaviour<SpriteCamera>.Instance.transform.WorldToLocalPosition(position);
        }

        public static Vector3 LocalToWorldPosition(Vector3 position)
        {
            return SingletonMonoBehaviour<SpriteCamera>.Instance.transform.LocalToWorldPosition(position);
        }
        
        /// <summary>
        /// These six conversions use the sprite camera, not Camera.main, and apply no
        /// ScreenToVirtual. Screen results here are in raw device pixels.
        /// </summary>
        public static Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 screenPosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.WorldToScreenPoint(position);
            return screenPosition;
        }
        
        public static Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 spritePosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.ScreenToWorldPoint(position);
            return spritePosition;
        }
        
        public static Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 screenPosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.WorldToViewportPoint(position);
            return screenPosition;
        }
        
        public static Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 spritePosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.ViewportToWorldPoint(position);
            return spritePosition;
        }
        
        public static Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Vector3 spritePosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.ScreenToViewportPoint(position);
            return spritePosition;
        }
        
        public static Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Vector3 spritePosition = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.ViewportToScreenPoint(position);
            return spritePosition;
        }
        
		/// <summary>
		/// Must run as a coroutine. Waiting for the end of the frame lets the frame finish
		/// rendering, and then the texture's own width and height are read from the lower-left
		/// corner of the active render target. Apply(false) uploads the pixels without rebuilding
		/// mipmaps.
		/// </summary>
		public static IEnumerator CaptureScreenShot(Texture2D texture, bool isDebug = false)
		{
			yield return new WaitForEndOfFrame();

			texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
			texture.Apply(false);
		}
		
        /// <summary>
        /// Renders only the sprite camera and blits the result straight to textureSize, so the
        /// image is stretched to that size and the screen aspect is not kept. SetPixels32 needs an
        /// array whose length matches the texture's pixel count, so the texture must be exactly
        /// textureSize.
        /// </summary>
        public static IEnumerator CaptureScreenShotStretched(Texture2D texture, Vector2I textureSize, int cameraMask = -1, Material textureAlphaMaterial = null, bool isDebug = false)
        {
			// ensure everything is rendered reasonably ...
			yield return new WaitForEndOfFrame();

			// try to avoid overhead!
			Stopwatch stopWatch = Stopwatch.StartNew();

            // create a new RenderTexture with the same size of the current device screen
            Debug.Log("Creating render texture with size: " + Screen.width + "x" + Screen.height);
			RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            renderTexture.name = "CaptureScreenShot target";

			// The camera's target and culling mask are saved and restored right after the single
			// Render call, so normal rendering continues with them unchanged.
			RenderTexture old = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture;
			int mask = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask;
			// -1 is the default meaning "keep the current mask". Any other value replaces it only
			// for this one render.
			if (cameraMask != -1) {
				SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask = cameraMask;
			}
			SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture = renderTexture;
			SingletonMonoBehaviour<SpriteCamera>.Instance.camera.Render();


			SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture = old;			
			SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask = mask;

            float ratio = (float)Screen.height / (float)Screen.width;
            int ratioWidth = textureSize.x;
            int ratioHeight = textureSize.y;

            Debug.Log("Ratio: " + ratio + " rationWidth: " + ratioWidth + " ratioHeight: " + ratioHeight);

            // create a new RenderTexture with the ratio of the current device dimensions
			Debug.Log("Creating downscaled render texture with size: " + ratioWidth + "x" + ratioHeight);
            RenderTexture downScaledTexture = new RenderTexture(ratioWidth, ratioHeight, 0, RenderTextureFormat.ARGB32);
            downScaledTexture.name = "CaptureScreenShot downscale";

            // blit render texture downscaled, will keep pixels that fit.
			if (textureAlphaMaterial != null) {
				// When a material is given, its shader does the copy, which can change alpha while
				// scaling.
				Graphics.Blit(renderTexture, downScaledTexture, textureAlphaMaterial);
			} else {
            	Graphics.Blit(renderTexture, downScaledTexture);
			}

            // push to gpu and read content
            old = RenderTexture.active;
            // ReadPixels reads from RenderTexture.active, so the downscaled target is made active
            // and the previous one is restored afterwards.
            RenderTexture.active = downScaledTexture;

			// Color32 defaults to all zero, so the whole texture starts transparent black before
			// the read overwrites it.
			Color32[] color32s = new Color32[textureSize.x * textureSize.y];
			for (int i = 0; i < color32s.Length; i++) {
				color32s[i].a = 0;
          	}
			texture.SetPixels32(color32s);

            texture.ReadPixels(new Rect(0, 0, ratioWidth, ratioHeight), 0, 0);
    		texture.Apply(false);

        	RenderTexture.active = old;

			// clear all resources ...
        	UnityEngine.Object.Destroy(renderTexture);
        	// Object.Destroy releases both render textures later in the frame rather than at once.
        	// The stopwatch starts only after the end-of-frame wait.
        	UnityEngine.Object.Destroy(downScaledTexture);
        	stopWatch.Stop();

            if (isDebug) {
                Debug.Log("capturing screen shot took " + stopWatch.ElapsedMilliseconds + "ms");
            }
        }

        /// <summary>
        /// Fits the screen image inside textureSize while keeping the screen aspect, and centres it
        /// with transparent borders. As with the stretched version, the texture must be exactly
        /// textureSize for SetPixels32 to accept the cleared array.
        /// </summary>
        public static IEnumerator CaptureScreenShot(Texture2D texture, Vector2I textureSize, int cameraMask = -1, Material textureAlphaMaterial = null, bool isDebug = false)
        {
            // ensure everything is rendered reasonably ...
            yield return new WaitForEndOfFrame();

            // try to avoid overhead?
            Stopwatch stopWatch = Stopwatch.StartNew();

            // create a new RenderTexture with the same size of the current device screen
            Debug.Log("Creating render texture with size: " + Screen.width + "x" + Screen.height);

            #region setup render textures
            // The first render is always at the full device pixel size, whatever the virtual size
            // of the camera is.
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            renderTexture.name = "CaptureScreenShot target";

            RenderTexture old = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture;
            int mask = SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask;
            if (cameraMask != -1)
            {
                // As in the stretched capture, the mask override lasts only for the single Render
                // call below.
                SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask = cameraMask;
            }
            SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture = renderTexture;
            SingletonMonoBehaviour<SpriteCamera>.Instance.camera.Render();


            SingletonMonoBehaviour<SpriteCamera>.Instance.camera.targetTexture = old;
            SingletonMonoBehaviour<SpriteCamera>.Instance.camera.cullingMask = mask;

            float ratio = (float)Screen.height / (float)Screen.width;
            // The height keeps the screen aspect at the requested width. For example, a 960x640
            // screen with width 480 gives ratio 0.667 and height 320. If that height does not fit,
            // the requested height is used and the width keeps the screen aspect instead.
            int ratioHeight = Mathf.FloorToInt(textureSize.x * ratio);
            int ratioWidth = textureSize.x;
            // On a 1024 by 768 screen the ratio is 0.75. For a 400 by 200 target, the first height
            // is 300, which is more than 200. The height becomes 200 and the width becomes
            // floor(266.67) = 266.
            if (ratioHeight > textureSize.y) {
                ratioHeight = textureSize.y;
                ratioWidth = Mathf.FloorToInt(textureSize.y / ratio);
            }

            Debug.Log("Ratio: " + ratio + " ratioHeight: " + ratioHeight);

            // create a new RenderTexture with the ratio of the current device dimensions
			Debug.Log("Creating downscaled render texture with size: " + ratioWidth + "x" + ratioHeight);
            RenderTexture downScaledTexture = new RenderTexture(ratioWidth, ratioHeight, 0, RenderTextureFormat.ARGB32);
            downScaledTexture.name = "CaptureScreenShot downscale";
            #endregion

            // blit render texture downscaled, will keep pixels that fit.
            if (textureAlphaMaterial != null) {
                Graphics.Blit(renderTexture, downScaledTexture, textureAlphaMaterial);
            } else {
                //blit render texture downscaled, will keep pixels that fit.
                Graphics.Blit(renderTexture, downScaledTexture);
            }

            #region push texture and read pixels
            // push to gpu and read content
            old = RenderTexture.active;
            RenderTexture.active = downScaledTexture;

            // The image is centred. For example, a target 480 high with an image 320 high leaves an
            // 80-pixel transparent band above and below.
            int y = (textureSize.y - ratioHeight) / 2;
            // Continuing that example gives x = (400 - 266) / 2 = 67 and y = 0, so a 67-pixel
            // transparent band is left on the left side.
            int x = (textureSize.x - ratioWidth) / 2;

            // Every pixel starts transparent, so the borders outside the fitted image stay
            // transparent after the read.
            Color32[] color32s = new Color32[textureSize.x * textureSize.y];
            for (int i = 0; i < color32s.Length; i++)
            {
                color32s[i].a = 0;
            }
            texture.SetPixels32(color32s);

			Debug.Log("Reading pixels into " + ratioWidth + "x" + ratioHeight + " at " + x + "x" + y);
            // Reads the whole downscaled target into the texture, starting at column x and row y.
            texture.ReadPixels(new Rect(0, 0, ratioWidth, ratioHeight), x, y);
            // Apply(false) uploads the cleared borders and the image together without rebuilding
            // mipmaps.
            texture.Apply(false);

            RenderTexture.active = old;
            #endregion

            // clear all resources ...
            UnityEngine.Object.Destroy(renderTexture);
            // Both temporary render textures are destroyed on every run. Repeated captures
            // therefore allocate new ones each time.
            UnityEngine.Object.Destroy(downScaledTexture);
            stopWatch.Stop();

            if (isDebug)
            {
                Debug.Log("capturing screen shot took " + stopWatch.ElapsedMilliseconds + "ms");
            }
        }
    }
