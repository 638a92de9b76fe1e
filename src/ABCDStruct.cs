/// <summary>
/// Groups four unsigned 32-bit words, A to D, into one value.
/// </summary>
internal struct ABCDStruct
{
  public uint A;
  public uint B;
  public uint C;
  public uint D;
}
