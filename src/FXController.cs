/*
 * Spawns pooled visual effects, plays them and keeps them in a list until they finish. Both Show
 * overloads allocate from ObjectPoolMgr, parent the object under the controller unless a parent is
 * given, and call Play; UpdateEffects, called from GameController each step, returns effects whose
 * IsDead is true to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXController : MonoBehaviour
{
    public string FX_Path= "Effects/";
    
    public static FXController Instance;
    private List<FX> effects = new List<FX>();

    void Awake() {
        // Assigned on every Awake, so the most recent controller wins.
        Instance = this;
    }

    private void Start() {
    }

    public GameObject Show(string name, Vector3 p)
    {
        return Show(name, p, Quaternion.identity);
    }

    public GameObject Show(string name, Vector3 p, Quaternion q)
    {
        GameObject _fxObj = ObjectPoolMgr.Instance.Alloc(FX_Path+name, p, q);
        _fxObj.transform.SetParent(Instance.transform);
        FX _fx = _fxObj.GetComponent<FX>();
        effects.Add(_fx);
        _fx.Play();
        return _fxObj;
    }

    public GameObject Show(GameObject prefab, Vector3 p, Quaternion q,Transform _parent=null)
    {
        GameObject _fxObj = ObjectPoolMgr.Instance.Alloc(prefab, p, q,_parent);
        // A caller-supplied parent is kept; only parentless effects go under the controller.
        if (_parent==null)
        {
            _fxObj.transform.SetParent(Instance.transform);
        }
        FX _fx = _fxObj.GetComponent<FX>();
        effects.Add(_fx);
        _fx.Play();
        return _fxObj;
    }

    public void UpdateEffects(float _deltaTime)
    {
        int _count = effects.Count;
        for (int i = 0; i < _count; i++)
        {
            if (effects[i].IsDead())
            {
                KillEffect(effects[i], i);
                // Steps back because RemoveAt moved the next effect into slot i.
                i--;
                _count--;
            }
        }
    }

    void KillEffect(FX _effect, int _index)
    {
        ObjectPoolMgr.Instance.Recycle(_effect.gameObject);
        effects.RemoveAt(_index);
    }
}
