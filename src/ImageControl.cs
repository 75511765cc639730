/*
 * Maps character, face, background, layer and piece numbers to sprites set in the inspector; faces
 * and backgrounds are flat tables whose row width comes from GlobalDataControl.gameInit.
 */
using UnityEngine;

public class ImageControl : MonoBehaviour
{
    /* プレハブ */
    private GlobalDataControl data_control;         // グローバルデータ管理

    /* 画像ファイル */
    public Sprite[] stands;     // 立ち絵用画像
    public Sprite[] faces;      // 表情用画像
    public Sprite[] backs;      // 背景用画像
    public Sprite[] pieces;     // ピース用画像

    void Awake()
    {
        data_control = transform.GetComponent<GlobalDataControl>();
    }

    public Sprite getCHStand(CHARACTER ch_no)
    {
        return stands[(int)ch_no];
    }

    public Sprite getCHFace(CHARACTER ch_no, FACE fc_no)
    {
        // Row per character: with faceAll 6, character 1 and face 2 give index 8.
        return faces[(int)ch_no * data_control.gameInit.faceAll + (int)fc_no];
    }

    public Sprite getBGLayer(BACKGROUND bg_no, LAYER ly_no)
    {
        return backs[(int)bg_no * data_control.gameInit.layerAll + (int)ly_no];
    }

    public int getBGLayerCount(BACKGROUND bg_no)
    {
        int search_no = (int)bg_no * data_control.gameInit.layerAll;
        int ret = 0;
        for (int i = 0; i < data_control.gameInit.layerAll; i++)
        {
            // Counts filled layer slots for a background, stopping at the first empty one.
            if (backs[search_no + i] == null) break;
            ret++;
        }
        return ret;
    }

    public float getLayerZPosBG(int layer)
    {
        // Layers are clamped to 0–4, so depth runs from 20 (layer 0) down to 12 (layer 4).
        if (0 > layer) layer = 0;
        else if (4 < layer) layer = 4;
        return (20.0f - layer * 2.0f);
    }

    public float getLayerZPosPiece(int layer)
    {
        return (getLayerZPosBG(layer) - 1.0f);
    }

    public float getLayerScalePiece(int scale)
    {
        return scale / 10.0f;
    }

    public Sprite getPiece(int piece_no)
    {
        return pieces[piece_no];
    }
}
