/*
 * Caches this object's Animator on Awake, then fires its "open" trigger once, one second after
 * Start begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxAnima : MonoBehaviour
{
    private Animator m_animator;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        Open();
    }

    /// <summary>
    /// The parameter name is hashed once, so SetTrigger needs no string lookup.
    /// </summary>
    int open = Animator.StringToHash("open");
    void Open()
    {
        m_animator.SetTrigger(open);
    }
}
