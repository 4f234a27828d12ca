/// <summary>
/// A process-wide singleton that holds the current advert index and defines the refresh categories
/// used to key LastRefresh records; ClearStateInformation discards the instance, so the next
/// Instance access builds a fresh one.
/// </summary>
public class StateInformation
{
    private static StateInformation _instance;
    public static StateInformation Instance => _instance ?? (_instance = new StateInformation());
    private StateInformation() { }

    public int CurrentAdvert { get; set; }

    public void ClearStateInformation()
    {
        // Code that still holds the old reference keeps seeing its old values.
        _instance = null;
    }

    public enum RefreshType
    {
        AlwaysRefresh = 0,
        Bills = 1,
        Payments = 2,
        Service = 3,
        Package = 4,
        UserDetails = 5,
        ServiceSingle = 6,
        Config = 7,
        ServicesForUser = 8,
        Issues = 9,
        NetworkService = 10,
        UpdateNetworkSettings = 11
    }
}
