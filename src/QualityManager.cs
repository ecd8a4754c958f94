/*
 * Picks graphics and gameplay quality settings at startup from the graphics device name, CPU core
 * count and screen width, and keeps the result in static fields that other code reads. Awake works
 * out the GPU family and the first number in the device name, checks which render texture format
 * the device gives, builds lookup tables from the inspector arrays and chooses platform materials.
 * It then applies the inspector default level, stores that option as the fallback and finally runs
 * the device rules, which force a second selection. SelectQuality is the single place that pushes
 * frame rate and shader LOD to the engine and raises EventQualityChanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    public enum GraphicsDeviceFamily
    {
        Unknown = 0,
        Mali,
        Tegra,
        PowerVR,
        Adreno
    }

    public QualityOption[] _QualityOptions;
    public PlatformCustomMaterials[] _AndroidCustomShaders;
    public CustomQualityLevel _DefaultQualityLevel = CustomQualityLevel.High;
    public Shader[] _PreloadShaders;
    public static QualityOption _Selected;
    public static CustomQualityLevel _CurrentQualityLevel;
    public static int _ShaderMaximumLOD;
    public static float _ResolutionMult;
    public static int _Width;
    public static int _Height;
    public static RenderTextureFormat _RenderTextureDefaultFormat;
    public static bool _ForceReparentObjects = false;
    public static bool _TilesActivation = true;
    public static bool _ForceDisableTiles = false;
    public static bool _EnableBullets = true;
    public static bool _EnableExplosions = true;
    public static bool _SpawnBonuses = true;
    public static bool _SpawnWaves = true;
    public static bool _RenderCubeFonts = true;
    public static bool _ShowHumans = true;
    public static bool _ShowCannons = true;
	private static string m_GraphicsDeviceName;
	private static int m_GraphicsDeviceGeneration;
    private static PlatformCustomMaterials m_CurrentPlatformCustomMaterials;
    /// <summary>
    /// Keyed by each option's own _QualityLevel; Add throws if two inspector entries share a level.
    /// </summary>
    private static Dictionary<CustomQualityLevel, QualityOption> m_QualityOptionsDict = new Dictionary<CustomQualityLevel, QualityOption>();
    private static Dictionary<string, PlatformCustomMaterials> m_PlatformCustomMaterialsDict = new Dictionary<string, PlatformCustomMaterials>();
    /// <summary>
    /// Fallback for SelectQuality when a requested level has no entry; it stays null until Awake
    /// has applied the default level once.
    /// </summary>
    private static QualityOption m_DefaultQualityOption = null;
    private static GraphicsDeviceFamily m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
    private int m_nFrames;
    private int m_nFPS;
    private float m_fFPSRefreshTime;
    public static event System.Action EventQualityChanged;

    public static Material WaterMaterial
    {
        get
        {
            // Null until Awake has chosen an entry from _AndroidCustomShaders.
            return (m_CurrentPlatformCustomMaterials != null) ? m_CurrentPlatformCustomMaterials._WaterMaterial : null;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(base.gameObject);
		
		// Lowercased so the family checks below and the platform-material matching can use
		// lowercase substrings.
		m_GraphicsDeviceName = SystemInfo.graphicsDeviceName.ToLower();
        m_GraphicsDeviceGeneration = GetGeneration(m_GraphicsDeviceName);
        // The first matching substring decides the family, so a name containing both "adreno" and
        // "mali" counts as Adreno.
        if (m_GraphicsDeviceName.Contains("adreno"))
        {
            m_GraphicsDeviceFamily = GraphicsDeviceFamily.Adreno;
        }
        else if (m_GraphicsDeviceName.Contains("powervr"))
        {
            m_GraphicsDeviceFamily = GraphicsDeviceFamily.PowerVR;
        }
        else if (m_GraphicsDeviceName.Contains("tegra"))
        {
            m_GraphicsDeviceFamily = GraphicsDeviceFamily.Tegra;
        }
        else if (m_GraphicsDeviceName.Contains("mali"))
        {
            m_GraphicsDeviceFamily = GraphicsDeviceFamily.Mali;
        }
        else
        {
            m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
        }
        _RenderTextureDefaultFormat = RenderTextureFormat.Default;
        // Probes the format the device actually gives for Default: if the created texture reports
        // RGB565, ARGB32 is used as the default instead.
        RenderTexture renderTexture = new RenderTexture(8, 8, 0, _RenderTextureDefaultFormat);
        renderTexture.Create();
        if (renderTexture.format == RenderTextureFormat.RGB565)
        {
            _RenderTextureDefaultFormat = RenderTextureFormat.ARGB32;
        }
        renderTexture.Release();

        foreach (QualityOption qualityOption in _QualityOptions)
        {

            m_QualityOptionsDict.Add(qualityOption._QualityLevel, qualityOption);

        }
        // Entry 0 is the fallback when no entry's _GraphicsDeviceName is found in the device name;
        // the array must not be empty.
        m_CurrentPlatformCustomMaterials = _AndroidCustomShaders[0];
        for (int j = 0; j < _AndroidCustomShaders.Length; j++)
        {
            PlatformCustomMaterials platformCustomMaterials = _AndroidCustomShaders[j];
            // The first entry whose name occurs in the lowercased device name wins, so an entry
            // containing uppercase letters can never match a letter.
            if (m_GraphicsDeviceName.Contains(platformCustomMaterials._GraphicsDeviceName))
            {
                m_CurrentPlatformCustomMaterials = platformCustomMaterials;
                break;
            }
        }
        // Forced so the engine settings and event are applied even if the static
        // _CurrentQualityLevel already equals the default.
        SelectQuality(_DefaultQualityLevel, true);
        // Recorded before SelectQualityAndroid so later requests for missing levels fall back to
        // the inspector default rather than to the device-based choice.
        m_DefaultQualityOption = _Selected;
        SelectQualityAndroid();
    }

    private void Start()
    {
        m_fFPSRefreshTime = Time.realtimeSinceStartup;
        // Each shader is used once by blitting a small texture through a material built from it,
        // so its first real use does not happen mid-game; the materials are kept until OnDestroy.
        if (_PreloadShaders != null && _PreloadShaders.Length > 0)
        {
            RenderTexture renderTexture = new RenderTexture(16, 16, 0);
            renderTexture.Create();
            m_ShaderCacheMaterials = new Material[_PreloadShaders.Length];
            for (int i = 0; i < _PreloadShaders.Length; i++)
            {
                if (_PreloadShaders[i] != null)
                {
                    m_ShaderCacheMaterials[i] = new Material(_PreloadShaders[i]);
                    Graphics.Blit(renderTexture, renderTexture, m_ShaderCacheMaterials[i]);
                }
            }
            // Blit leaves the temporary target active, so it is cleared before the texture is
            // destroyed.
            RenderTexture.active = null;
            DestroyImmediate(renderTexture);
        }
    }

    private Material[] m_ShaderCacheMaterials;

    private void OnDestroy()
    {
        if (m_ShaderCacheMaterials != null)
        {
            for (int i = 0; i < m_ShaderCacheMaterials.Length; i++)
            {
                if (m_ShaderCacheMaterials[i])
                {
                    DestroyImmediate(m_ShaderCacheMaterials[i]);
                    m_ShaderCacheMaterials[i] = null;
                }
            }
        }
    }

    public static void SelectQuality(CustomQualityLevel quality_level)
    {
        SelectQuality(quality_level, false);
    }

    public static void SelectQuality(CustomQualityLevel quality_level, bool force)
    {
        // A level with no option falls back to m_DefaultQualityOption.
        if (m_QualityOptionsDict.ContainsKey(quality_level))
        {
            _Selected = m_QualityOptionsDict[quality_level];
        }
        else
        {
            _Selected = m_DefaultQualityOption;
        }
        // The check compares against the requested level, but the stored level is the selected
        // option's own, which differs after a fallback; e.g. asking for a missing level records
        // the default's level and the next identical request changes things again.
        if (_CurrentQualityLevel != quality_level || force)
        {
            _CurrentQualityLevel = _Selected._QualityLevel;
			Application.targetFrameRate = _Selected._TargetFrameRate;
            Shader.globalMaximumLOD = (_ShaderMaximumLOD = _Selected._ShaderMaximumLOD);
            if (EventQualityChanged != null)
            {
                EventQualityChanged();
            }
        }
    }

    private void SelectQualityAndroid()
    {
        string deviceModel = SystemInfo.deviceModel.ToLower();
        int processorCount = SystemInfo.processorCount;
        CustomQualityLevel quality_level = CustomQualityLevel.Medium;
        // Devices whose name contains "immersion" get their shader cache cleared before any rule
        // is applied.
        if (m_GraphicsDeviceName.Contains("immersion"))
        {
            Handheld.ClearShaderCache();
        }
		// The rules are tested in order and the first match wins. E.g. a PowerVR name with number
		// 544 misses the first PowerVR rule, gets Medium with fewer than four cores and High
		// otherwise; Adreno 225 gets Medium, Adreno 320 gets High.
		if(m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
		{
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali
		 && m_GraphicsDeviceName.Contains("400")
		 && processorCount < 4) {
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR
		&& (m_GraphicsDeviceGeneration <= 540
		 || m_GraphicsDeviceGeneration == 545)) {
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
		 && m_GraphicsDeviceGeneration >= 200
		 && m_GraphicsDeviceGeneration <= 220) {
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR
		 && m_GraphicsDeviceGeneration < 550
		 && processorCount < 4) {
			quality_level = CustomQualityLevel.Medium;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
		 && m_GraphicsDeviceGeneration > 220
		 && m_GraphicsDeviceGeneration < 320) {
			quality_level = CustomQualityLevel.Medium;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Unknown) {
			quality_level = CustomQualityLevel.Low;
		}
		else
		{
			quality_level = CustomQualityLevel.High;
		}
		
		float fScreenScale = 1f;
		// Screens at least 1080 wide render at 0.7 scale unless a family rule overrides it; e.g. a
		// Mali name with number 604 gets 0.5 because only numbers above 604 get full scale.
		if (Screen.width >= 1080)
		{
			fScreenScale = 0.7f;
			if(m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
			{
				fScreenScale = 0.5f;
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali)
			{
				fScreenScale = m_GraphicsDeviceGeneration > 604? 1f : 0.5f;
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno
			         && m_GraphicsDeviceGeneration >= 330)
			{
				fScreenScale = 1f;
			}
		}
		else if(m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
		{
			fScreenScale = 0.7f;
		}
		_ResolutionMult = fScreenScale;
		
        GameSettings.SetScreenScale(fScreenScale, false);
        // Forced so the device-based level is applied even when it equals the level just set from
        // the default.
        SelectQuality(quality_level, true);
    }

    /// <summary>
    /// Returns the first run of consecutive digits in the name: "gpu-t604 mp4" gives 604, because
    /// scanning stops at the first non-digit after a digit. A name with no digits, or a run too
    /// large for int, gives 0.
    /// </summary>
    private int GetGeneration(string strDeviceName)
    {
        int nGeneration = 0;
        string strDigits = string.Empty;
        bool bInDigits = false;
        for (int i = 0; i < strDeviceName.Length; i++)
        {
            char c = strDeviceName[i];
            if (c >= '0' && c <= '9')
            {
                strDigits += c;
                bInDigits = true;
                continue;
            }
            if (bInDigits)
            {
                break;
            }
        }
        int nValue = 0;
        if (int.TryParse(strDigits, out nValue))
        {
            nGeneration = nValue;
        }
        return nGeneration;
    }
}
