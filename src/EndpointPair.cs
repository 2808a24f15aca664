/// <summary>
/// RSA key parameters: the modulus (primary) and the exponent (secondary).
/// </summary>
internal sealed class EndpointPair
{
    private readonly CipherBuffer modulus;

    private readonly CipherBuffer exponent;

    public EndpointPair(bool isPrivate, CipherBuffer modulus, CipherBuffer exponent)
    {
        this.modulus = modulus;
        this.exponent = exponent;
    }

    public CipherBuffer GetPrimary()
    {
        return modulus;
    }

    public CipherBuffer GetSecondary()
    {
        return exponent;
    }
}
