/// <summary>
/// Two-value status where Pending is the zero value and so the default.
/// </summary>
internal enum ItemStatus
{
    Pending,
    Completed
}
