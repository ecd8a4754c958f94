/*
 * At Start, sets mipMapBias on every texture in _SceneTextures and _Textures to the selected
 * quality level's _GlobalMipmapBias, or to 0 when none is selected. SearchScene, run from the
 * component's context menu, fills _SceneTextures and _SceneTexturesNoMipMap. It scans the mesh
 * renderers under the objects named Terrain, Bkg and Wave, and under each Wave component's
 * EnemyPrefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class MipMapBiasControl : MonoBehaviour
{
    public Texture[]    _SceneTextures;
    public Texture[]    _SceneTexturesNoMipMap;

    public Texture[]    _Textures;

    void Start()
    {
        float fMipmapBiasCoeff = 0;
        if( QualityManager._Selected != null)
        {
            fMipmapBiasCoeff = QualityManager._Selected._GlobalMipmapBias;
        }

        foreach( Texture T in _SceneTextures)
        {
            // Null or destroyed entries convert to false and are skipped.
            if( T )
                T.mipMapBias = fMipmapBiasCoeff;
        }

        foreach( Texture T in _Textures)
        {
            if( T )
                T.mipMapBias = fMipmapBiasCoeff;
        }

    }

    List<Texture> m_TexturesList;
    List<Texture> m_TexturesNoMipList;

    [ContextMenu("SearchScene")]
    void SearchScene()
    {
        if( m_TexturesList == null )
            m_TexturesList = new List<Texture>(); 
        m_TexturesList.Clear();

        if( m_TexturesNoMipList == null )
            m_TexturesNoMipList = new List<Texture>(); 
        m_TexturesNoMipList.Clear();

        //TERRAIN
        FindSceneTexture( GameObject.Find("Terrain"));

        //BKG
        FindSceneTexture( GameObject.Find("Bkg"));

        //WAVE
        GameObject W = GameObject.Find("Wave");
        // GameObject.Find returns only active objects and null otherwise. FindSceneTexture ignores
        // null, but the Wave object must exist for the lines below.
        FindSceneTexture( W );

      
        Wave[] WaveArray = W.GetComponentsInChildren<Wave>();
        
        foreach( Wave WC in WaveArray )
        {
            FindSceneTexture(WC.EnemyPrefab);
        }


        // The working lists are emptied after copying, so they hold no textures between searches.
        _SceneTextures = m_TexturesList.ToArray();
        m_TexturesList.Clear();

        _SceneTexturesNoMipMap = m_TexturesNoMipList.ToArray();
        m_TexturesNoMipList.Clear();

    }

    void FindSceneTexture( GameObject go)
    {
        if(go) 
        {
            // Passing true includes inactive children, so disabled renderers count too.
            MeshRenderer[] MRArray = go.GetComponentsInChildren<MeshRenderer>(true);
            foreach( MeshRenderer MR in MRArray)
            {
                foreach( Material M in MR.sharedMaterials)
                {
                    if( M != null )
                    {
                        if( M.mainTexture != null )
                            AddSceneTexture( M.mainTexture);
                        if( M.HasProperty("_SpecMaskTex") )
                            AddSceneTexture( M.GetTexture("_SpecMaskTex") );
                        if( M.HasProperty("_AlphaTex") )
                            AddSceneTexture( M.GetTexture("_AlphaTex") );
                        if( M.HasProperty("_BumpMap") )
                            AddSceneTexture( M.GetTexture("_BumpMap") );
                    }
                }
            }
        }
    }

    void AddSceneTexture( Texture texture)
    {
        if( texture != null )
        {
            // An exact type check: only plain Texture2D passes, not render textures, cubemaps or
            // types derived from Texture2D.
            if( texture.GetType() == typeof(Texture2D) )
            {
                Texture2D T2D = (Texture2D) texture;
                if( T2D != null )
                {
                    // Each texture is kept once across both lists. A mipmapCount of 1 means only
                    // the base level, so such a texture goes to the no-mipmap list.
                    if(!m_TexturesList.Contains(T2D) && !m_TexturesNoMipList.Contains(T2D))
                    {
                        if( T2D.mipmapCount > 1)
                            m_TexturesList.Add(T2D);
                        else
                            m_TexturesNoMipList.Add(T2D);
                    }
                }
            }
        }
    }


}
