// Stand-in for the payment SDK: no payment client, every payment answers unpaid.
public static class PaySDK
{
    public static bool Pay(string payData) => false;
}
