/// <summary>
/// Tutorial steps for the caravan.
/// </summary>
public class TutorialCaravanHandler : CaravanElement
{
}
