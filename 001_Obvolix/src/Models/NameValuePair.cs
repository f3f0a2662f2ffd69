/*
 * Pairs a name with a value; ToString shows them as "name: value".
 */
namespace Obvolix.Models;

public class NameValuePair
{
    public NameValuePair() { }
    public NameValuePair(string name, string value)
    {
        this.name = name;
        this.value = value;
    }
    public string name { get; set; }
    public string value { get; set; }

    public override string ToString() => $"{name}: {value}";
}
