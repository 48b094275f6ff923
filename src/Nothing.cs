/// <summary>
/// Port marker: a field of this type carries no value, only the connection.
/// </summary>
[System.Serializable]
public class Nothing
{
}
