/// <summary>
/// 对话条件类型
/// </summary>
public enum ConditionType
{
    Flag,
    Item,
    Clue,
    Affection,
    Trust,
    Day,
    TimeOfDay
}

/// <summary>
/// Opposite pairs: Equal/NotEqual, Greater/LessOrEqual, GreaterOrEqual/Less.
/// </summary>
public enum ComparisonOperator
{
    Equal,
    NotEqual,
    Greater,
    GreaterOrEqual,
    Less,
    LessOrEqual
}
