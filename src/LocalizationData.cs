/// <summary>
/// Serializable shapes for JsonUtility: a document holding an items array of key/value string
/// pairs.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
