/// <summary>
/// 线索分类
/// </summary>
public enum ClueCategory
{
    Evidence,
    Testimony,
    Document,
    Location
}
