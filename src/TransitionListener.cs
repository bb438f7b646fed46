/// <summary>
/// Hooks for unloading, asset loading and loading completion during a scene transition, each taking
/// TransitionParams and returning an AsyncLoadOp.
/// </summary>
public interface TransitionListener
{
	TransitionManager.AsyncLoadOp OnUnloadScene(TransitionManager.TransitionParams transition);
	TransitionManager.AsyncLoadOp OnLoadSceneAssets(TransitionManager.TransitionParams transition);
	TransitionManager.AsyncLoadOp OnLoadingSceneComplete(TransitionManager.TransitionParams transition);

}
