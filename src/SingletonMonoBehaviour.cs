/*
 * Generic base that gives a MonoBehaviour type one reachable instance. On first use, Instance
 * finds the first object of type T in the scene and caches it, logging an error if there is none.
 * Awake destroys any component that is not that cached one. Destroying the component runs
 * OnDestroy, which also destroys its game object.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    // インスタンスを格納するプロパティ
    private static T instance;
     
    // 他クラスからのアクセス用
    public static T Instance
    {
        get
        {
            // プロパティの初回アクセス時のみ、
            // シーン上を検索してインスタンスを取得
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                 
                // シーン上にインスタンスがない場合、
                // エラーメッセージを表示
                if (instance == null)
                {
                    Debug.LogError(typeof(T) + "is nothing");
                }
            }
             
            return instance;
        }
    }
     
    // スクリプトのロード時に実行される
    protected void Awake()
    {
        checkInstance();
    }
     
    // インスタンスの存在チェック
    protected bool checkInstance()
    {
        // シーン上のインスタンスがnullの場合、
        // もしくはどこからかインスタンスが取得された場合
        if (this == Instance)
        {
            return true;
        }
         
        // それ以外の場合はインスタンスを破棄
        Destroy(this);
        return false;
    }
     
    // ゲーム終了時に実行
    protected void OnDestroy()
    {
        // ゲームオブジェクトの破棄に伴って、
        // インスタンスも破棄
        Destroy(this.gameObject);
    }
}
