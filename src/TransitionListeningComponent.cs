/*
 * Abstract MonoBehaviour base for TransitionListener, making each subclass supply its three
 * transition callbacks, each returning an AsyncLoadOp.
 */
using UnityEngine;

public abstract class TransitionListeningComponent : MonoBehaviour, TransitionListener
{
    public abstract TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition);

    public abstract TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition);

    public abstract TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition);
}
