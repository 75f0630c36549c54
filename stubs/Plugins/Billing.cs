// Stand-in for the payment SDK: no payment client, every payment answers unpaid.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

public static class PaySDK
{
    internal static bool Paid;
    public static bool Pay(string payData) => Paid;
}
