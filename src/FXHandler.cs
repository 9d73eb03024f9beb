/*
 * Lazily builds one reusable instance per fxList entry. The first PlayFX of an index stores the
 * assigned prefab in prefabs, swaps the entry's fx for a clone, and caches the clone's
 * FxController. Later plays reuse that clone: they place it and reactivate it. The FxController
 * then runs the effect, or, without one, a coroutine calls StopFX after the entry's duration.
 * OnDisable destroys the clones and restores the prefabs, so the next play clones again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FXHandler : MonoBehaviour {
	
	/// <summary>
	/// One slot of fxList. fx holds the prefab until the first play and the live clone afterwards;
	/// instanced tells which of the two it is.
	/// </summary>
	[System.Serializable] // have to do this
    public class CharacterFX
    {
        public Transform fx;
        [HideInInspector]
        public bool instanced = false;
        public FxController fxController;
        public float duration = 0.5f;
    }
    public List<CharacterFX> fxList = new List<CharacterFX>();
    /// <summary>
    /// Maps an fxList index to its original prefab. It is filled on first play and read back in
    /// OnDisable.
    /// </summary>
    private Dictionary<int, Transform> prefabs = new Dictionary<int, Transform>();

    public void PlayLevelUpFx()
    {
        // Plays index characterLevel + 1 with no cap; for example, level 3 plays fxList[4]. The
        // level must stay below fxList.Count - 1, or the list indexer throws.
        PlayFX(GameState.Instance.characterLevel + 1);
    }
	
    public void PlayFxFromAnim(int index = 0)
    {
        PlayFX(index);
    }

    public void PlayFX(int index = 0, bool deactivateWhenDone = true, Vector3 posOffset = new Vector3(), Vector3 rotOffset = new Vector3(), Transform parent = null)
    {
        CharacterFX tempFX = fxList[index];

        if (!tempFX.instanced)
        {
            prefabs[index] = tempFX.fx;
            tempFX.fx = (Transform)Instantiate(tempFX.fx);
            tempFX.fxController = tempFX.fx.GetComponent<FxController>();
            tempFX.instanced = true;
        }

        GameObject fxObj = tempFX.fx.gameObject;

        if (parent != null)
        {
            // Reparenting is skipped when the parent already matches. The clone keeps this parent
            // for later calls that pass none.
            if (tempFX.fx.parent != parent)
            {
                tempFX.fx.parent = parent;
            }

            // With a parent, the offset and rotation are local to that parent; this object's own
            // pose is ignored.
            tempFX.fx.localPosition = Vector3.zero + posOffset;
            tempFX.fx.localRotation = Quaternion.Euler(rotOffset);
        }

        else
        {
            // This branch does not clear an earlier parent. If the clone still has one, these
            // values are read relative to it.
            tempFX.fx.localPosition = transform.position + posOffset;
            tempFX.fx.localRotation = Quaternion.Euler(transform.rotation.eulerAngles + rotOffset);
        }

        if (!fxObj.activeSelf)
        {
            tempFX.fx.gameObject.SetActive(true);
        }


        // A controller handles its own stop. With no controller and deactivateWhenDone false, the
        // clone stays active until StopFX is called.
        if (tempFX.fxController != null)
        {
            tempFX.fxController.PlayFX(deactivateWhenDone);
        }

        else if (deactivateWhenDone)
        {
            StartCoroutine(DeactivateWhenDone(index, tempFX.duration));
        }
    }

    public void StopFX(int index)
    {
        // For a slot that was never played and has no controller, this does nothing.
        if (fxList[index].fxController != null)
        {
            fxList[index].fxController.StopFX();
        }

        else if (fxList[index].instanced)
        {
            GameObject fxObj = fxList[index].fx.gameObject;

            if (fxObj.activeSelf)
            {
                fxObj.SetActive(false);
            }
        }
    }

    public void StopAllFX()
    {
        for (int i = 0; i < fxList.Count; i++)
        {
            StopFX(i);
        }
    }

    IEnumerator DeactivateWhenDone(int index, float delayTime = 1)
    {
        yield return Yielders.Get(delayTime);

        StopFX(index);
    }

    void OnDisable()
    {
        // Destroy all instanced fx
        for (int i = 0; i < fxList.Count; i++)
        {
            // Destroys the pooled instances and puts the prefab back, so a later PlayFX
            // clones it again.
            if (fxList[i].instanced && fxList[i].fx != null)
            {
                Destroy(fxList[i].fx.gameObject);
            }

            if (fxList[i].instanced && prefabs.ContainsKey(i))
            {
                fxList[i].fx = prefabs[i];
                // The cached controller belonged to the destroyed clone. PlayFX looks it up again
                // on the new one.
                fxList[i].fxController = null;
                fxList[i].instanced = false;
            }
        }
    }

}
