/// <summary>
/// Holds one name and one value through get and set methods; ToString joins them with no separator,
/// so name "a" and value "b" give "ab".
/// </summary>
public sealed class NameValue
{
    private string _name;
    private string _value;

    public string GetName()
    {
        return _name;
    }

    public void SetName(string name)
    {
        _name = name;
    }

    public string GetValue()
    {
        return _value;
    }

    public void SetValue(string value)
    {
        _value = value;
    }

    public override string ToString()
    {
        return "" + GetName() + "" + GetValue();
    }
}
