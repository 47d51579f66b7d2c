/// <summary>
/// What ZTableManager needs of every table: its asset name and loading from JSON text.
/// </summary>
public interface ZTableInterface
{
    string GetInstanceFile();

    void LoadTable(string content);

    JSONObject LoadFromStr(string jsonStr);
}
