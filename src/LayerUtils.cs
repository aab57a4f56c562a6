/// <summary>
/// Canvas sorting orders for scenes drawn over others (child scenes, dialogs, loading). The start
/// lies above every order a full scene uses (QuestSortingOrder goes up to 3000).
/// </summary>
public class LayerUtils
{
    private static int loadingLayerOrder = 5000;

    public static int LoadingLayerOrder
    {
        get { return loadingLayerOrder; }
    }

    /// <summary>
    /// Raises the order by one and returns it, so the caller draws above what opened it; later
    /// overlays take the raised order.
    /// </summary>
    public static int Increase()
    {
        return ++loadingLayerOrder;
    }
}
