/// <summary>
/// A page of the black market dialog (goods, waiting, alert).
/// </summary>
public interface IBlackMarketPage
{
    void Show(bool animate = true, System.Action callback = null);

    void Hide(bool animate = true, System.Action callback = null);
}
