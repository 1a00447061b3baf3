/// <summary>
/// An int value that is changed by a delta; the owner saves it under its own key.
/// </summary>
public class SavedInt
{
    public int Value { get; private set; }

    public SavedInt(int value)
    {
        Value = value;
    }

    public void Change(float delta)
    {
        Value = (int)(Value + delta);
    }

    public override string ToString()
    {
        return Value + string.Empty;
    }
}
