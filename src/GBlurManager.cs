/*
 * Drives blur fades on the scene's cameras and passes a captured blurred image to callbackTexture.
 * Show keeps a per-camera S_Blur for every usable camera up to the target camera in depth order.
 * Lower cameras get a GBlur with zero blur so they still take part in GBlur's camera chaining, and
 * the target camera starts a fade-in or fade-out. LateUpdate advances each fade and removes
 * components and entries that are no longer needed. When a capture arrives, every entry's GBlur is
 * destroyed and the texture is forwarded with the requesting UI parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GBlurManager : GSingletonMono<GBlurManager>
{
	private const float	BLUR_TEXTURE_RATE	= 0.5f; // 블러 텍스쳐 화면 비율

	public class S_Blur
	{
        public float                            from;
        public float                            to;
        public float                            time;
        public System.Action<Texture2D, GBlur>  callbackTexture;
        public float                            callbackAmount;
        public GUIBase                          uiParent;
        /// <summary>
        /// active is -1 when not yet set, 0 when hidden and 1 when shown; use marks an entry whose
        /// fade Show started; valid is cleared when a fade-out ends or when Show resets the entry.
        /// </summary>
        public int                              active = -1;
        public bool                             use;
        public bool                             valid;

		public Camera camera;
        private GBlur m_blur = null;

        public S_Blur()
        {

        }

        public S_Blur(Camera camera)
        {
            this.camera = camera;
        }

		/// <summary>
		/// The getter finds or adds this camera's GBlur, so it recreates the component after
		/// removal. The setter ignores its value: any assignment destroys the component, and that
		/// is how callers remove it.
		/// </summary>
		public GBlur blur
        {
			get
            {
				if (null == m_blur && null != camera)
                {
					if (null == (m_blur = camera.GetComponent<GBlur>() ) )
                    {
						m_blur = camera.gameObject.AddComponent<GBlur>();
						m_blur.autotextureResize = false;
						m_blur.loopCount = 4;
						m_blur.textureSizeRate = BLUR_TEXTURE_RATE;
					}
				}
				return m_blur;
			}

			set
            {
				if (null != m_blur)
                {
					Destroy (m_blur);
					m_blur = null;
				}
			}
		}

        public float target
        {
            // Starts a fade toward value, from 1 when value is 0 and from 0 otherwise. Copying the
            // target into callbackAmount makes GBlur capture when the fade reaches it, so a target
            // of 0 never captures.
            set
            {
                // 1: render 0: no
                if (Mathf.Approximately(value, 0f) )
                    from = 1f;
                else
                    from = 0f;

                to          = value;
                time        = 0f;
                blur.callbackAmount = to;
            }
        }

        public void Update(float deltaTime, float duration)
        {
            // Uses the field rather than the blur property so that a removed component is not
            // recreated here.
            if (null == m_blur)
                return ;

            if (false == Mathf.Approximately(blur.blurAmount, to) )
            {
                time += deltaTime;

                if (false == Mathf.Approximately(from, to) )
                {
                    // Example: duration 0.5, time 0.25, from 0 to 1 gives blurAmount 0.5; a
                    // duration of 0 jumps straight to the target.
                    float nRate = 0f;
                    if (Mathf.Approximately(duration, 0f) )
                        nRate = 1f;
                    else
                        nRate = Mathf.Clamp01(time / duration);

                    blur.blurAmount = Mathf.Lerp(from, to, nRate);
                }
            }
            else
            {
                // 끝
                if (Mathf.Approximately(from, 1f) && Mathf.Approximately(to, 0f) )
                    valid = false;
            }
        }
	}

	/// <summary>
	/// Sorts ascending by depth, the order in which the cameras render.
	/// </summary>
	public  class CompCamera : IComparer< Camera >
	{
		public int Compare(Camera lhs, Camera rhs)
		{
			if (lhs.depth > rhs.depth )
				return 1;
			else if (lhs.depth < rhs.depth)
				return -1;
			return 0;
		}
	}

	private List<S_Blur> m_listData = new List<S_Blur>();
	private List<Camera> m_listDelete = new List<Camera>();
    private List<Camera> m_listTemp = new List<Camera>();
	private List<Camera> m_listCamera = new List<Camera>();
	private Coroutine m_coroutineShow = null;
    private Camera m_cameraDelay = null;

    public float duration { get; set; }

    public System.Action<Texture2D, GUIBase> callbackTexture { get; set; }

	/// <summary>
	/// Usable cameras cached in depth order. One stale entry clears the whole cache, which is then
	/// rebuilt from all cameras in the scene, so a camera enabled later only appears after such a
	/// rebuild.
	/// </summary>
	private List<Camera> listCamera
	{
		get
        {
			if (null != m_listCamera)
            {
				for (int i = m_listCamera.Count; --i >= 0; )
                {
					Camera camera = m_listCamera[i];
					if (null == camera || false == camera.gameObject.activeInHierarchy || false == camera.enabled)
                    {
						m_listCamera.Clear();
						break;
					}
				}
			}

			if (0 == m_listCamera.Count)
            {
				Camera[] cameras = GameObject.FindObjectsOfType<Camera>();

				for (int i = 0; i < cameras.Length; ++i)
                {
					if (null == cameras[i] || false == cameras[i].gameObject.activeInHierarchy || false == cameras[i].enabled)
						continue;

					m_listCamera.Add( cameras[i] );
				}

				m_listCamera.Sort(new CompCamera());
			}
			return m_listCamera;
		}
	}

	void LateUpdate()
	{
		float deltaTime = RealTime.deltaTime;
        // m_listTemp collects cameras without a fade seen since the last camera with one; they are
        // kept only if a camera above them still uses blur.
        m_listTemp.Clear();

        int i = 0, c = listCamera.Count;
		for (; i < c; ++i)
        {
			Camera camera = m_listCamera[i];
			if (null == camera || false == camera.gameObject.activeInHierarchy || false == camera.enabled)
            {
				continue;
			}

			S_Blur blur = _GetData(camera);
			if (null != blur)
            {
				blur.Update(deltaTime, duration);

				if (true == blur.use)
                {
					// A finished fade keeps its camera as a pass-through while the next camera by
					// depth still has a valid entry; otherwise that camera and the ones gathered
					// below it are removed. With depths A<B<C and only C fading, A and B are
					// gathered, and all three go once C's fade-out ends.
					if (false == blur.valid)
                    {
						S_Blur kNext = _GetData( _FindCameraDepth(i + 1) );
						if (null != kNext && kNext.valid)
							blur.use = false;
						else
                        {
							m_listDelete.AddRange(m_listTemp);
							m_listDelete.Add (camera);
						}
					}
                    m_listTemp.Clear();
				}
                else
                    m_listTemp.Add(camera);
			}
		}

        // Cameras above the last fading camera are removed as well.
        if (0 < m_listTemp.Count)
        {
            m_listDelete.AddRange(m_listTemp);
            m_listTemp.Clear();
        }

		if (0 < m_listDelete.Count)
        {
			for (i = 0, c = m_listDelete.Count; i < c; ++i)
            {
				S_Blur blur = _GetData(m_listDelete[i]);
                
                if (null != blur)
				{
					// Destroys the GBlur component before the entry is dropped.
					blur.blur = null;
					m_listData.Remove (blur);
				}
			}
			m_listDelete.Clear();
		}
	}

	public void Release()
	{
		// Stops any pending delayed Show and removes every GBlur this manager tracks.
		StopAllCoroutines();
		m_coroutineShow = null;
        m_cameraDelay = null;

		if (0 < m_listData.Count)
        {
			for (int i = 0, c = m_listData.Count; i < c; ++i)
            {
				m_listData[i].blur = null;
			}
			m_listData.Clear();
		}
		m_listDelete.Clear();
        m_listTemp.Clear();
		m_listCamera.Clear();
	}

	IEnumerator OnShow(bool isActive, Camera camera, bool useTexture, float startDelay, GUIBase uiParent)
	{
        // WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(startDelay);

        Show(isActive, camera, useTexture, 0f, uiParent);

        m_coroutineShow = null;
    }

	public bool Show(bool isActive, Camera camera, bool useTexture, float startDelay, GUIBase uiParent)
	{
        // always reset!!
        S_Blur kParam = _GetData(camera);
        // An immediate call resets the entry so that the code below runs its setup again. A
        // delayed call leaves the entry alone until the coroutine calls Show again with no delay.
        if (null != kParam && false == (0f < startDelay))
        {
            kParam.valid = false;
            kParam.active = -1;
        }

        // coroutine
        if (0f < startDelay)
        {
            m_cameraDelay = camera;
            m_coroutineShow = StartCoroutine( OnShow(isActive, camera, useTexture, startDelay, uiParent) );
            return true;
        }

        if (false == isActive)
		{
            // Hiding cancels a pending delayed Show for the same camera, and returns false when
            // that camera has nothing to hide.
            if (null != m_coroutineShow && m_cameraDelay == camera)
            {
                m_cameraDelay = null;
                StopCoroutine(m_coroutineShow);
                m_coroutineShow = null;
            }

			if (null == kParam || false == kParam.use)
				return false;
		}

        int i = 0, c = 0;
		for (i = 0, c = listCamera.Count; i < c; ++i )
        {
			S_Blur blur = _GetData(m_listCamera[i]);

			// Cameras that have become unusable lose their GBlur and are reset.
			if ((null == m_listCamera[i]) || (false == m_listCamera[i].gameObject.activeInHierarchy) || (false == m_listCamera[i].enabled) )
			{
				if (null != blur)
				{
					blur.blur = null;
                    blur.valid = false;
                    blur.active = -1;
				}
				continue;
			}

			if (null == blur)
			{
				blur = new S_Blur(m_listCamera[i]);
				// 초기화 셋팅
				blur.use = false;
				blur.callbackAmount = 0f;
                blur.active = -1;
				blur.valid = false;

				m_listData.Add(blur);
			}

			// Only the target camera chooses whether its GBlur captures; other entries keep their
			// current callback.
			if (false == blur.valid)
			{
				if (m_listCamera[i] == camera)
				{
					if (useTexture)
					{
                        blur.callbackTexture = OnBlurTextureCB;
					}
					else
					{
						blur.callbackTexture = null;
					}
				}

				// Check!
				blur.valid = true;
			}
			// Reading blur here adds a GBlur component if the camera does not have one yet.
			blur.blur.callbackTexture = blur.callbackTexture;

			if (m_listCamera[i] == camera)
            {
                // Acts when the state is unset or differs from the request. For example, active 1
                // with isActive false gives 1 != 0 and starts a fade-out from full blur.
                if (-1 == blur.active || (((0 == blur.active) ? 0 : 1) != ( (isActive) ? 1 : 0 )))
                {
                    if (true == isActive )
					{
                        if (null != blur.uiParent && blur.uiParent == uiParent)
                        {
							if (useTexture)
							{
								blur.callbackTexture = OnBlurTextureCB;
							}
							else
							{
								blur.callbackTexture = null;
							}
							blur.blur.callbackTexture = blur.callbackTexture;
                        }
                        
                        blur.uiParent = uiParent;
						blur.target = 1f;
						blur.blur.blurAmount = 0f;
					}
                    else
					{
						blur.target = 0f;
						blur.blur.blurAmount = 1f;
                        blur.callbackTexture = null;
                        blur.blur.callbackTexture = null;
                    }

                    blur.use = true;
                    blur.active = (isActive) ? 1 : 0;
                    blur.callbackAmount = blur.blur.callbackAmount;
                }
                else
                {
					// Repeating an active Show on an entry in use restarts the fade-in from zero
					// with the new UI parent.
					if (blur.use)
                    {
                        blur.uiParent = uiParent;
						blur.target = 1f;
						blur.blur.blurAmount = 0f;
                    }
                }
				// Cameras that render after the target are left untouched.
				break;
			}
            else
			{
				// Lower cameras that are not fading get a GBlur held at zero blur: from equals the
				// target, so Update never moves it, and callbackAmount 0 blocks captures. Cameras
				// that are already fading get their saved capture amount back.
				if (false == blur.use)
				{
					blur.target         = 1f;
					blur.from           = 1f;
					blur.blur.blurAmount      = 0f;
					blur.callbackAmount = 0f;
				}
                else
                {
                    blur.blur.callbackAmount = blur.callbackAmount;
                }
			}
		}
        return true;
	}

	private Camera _FindCameraDepth(int index)
	{
        if (listCamera.Count <= index)
			return null;
        return m_listCamera[index];
	}

    private S_Blur _GetData(Camera camera)
    {
        for (int i = 0, c = m_listData.Count; i < c; ++i)
        {
            if (m_listData[i].camera == camera)
            {
                return m_listData[i];
            }
        }

        return null;
    }

	private void OnBlurTextureCB(Texture2D tex, GBlur blur)
	{
		// Finds the UI parent of the entry whose GBlur sent the capture, then destroys every
		// entry's GBlur so the capture is delivered only once. uiParent stays null when no entry
		// matches.
		GUIBase uiParent = null;
		for (int i = 0, c = m_listData.Count; i < c; ++i)
		{
			if (m_listData[i].blur == blur)
				uiParent = m_listData[i].uiParent;
			
			m_listData[i].blur = null;
		}

		if (null != callbackTexture)
			callbackTexture(tex, uiParent);
	}
}
