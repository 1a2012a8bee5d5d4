/*
 * Crypto contracts for whole buffers and for span-to-span streaming, a log property contract, and
 * a property change delegate.
 */
using System;

public interface ICrypto
{
    byte[] Encrypt(byte[] _in);
    byte[] Decrypt(byte[] data);
}

public interface ILogPropertys
{
    Type GetType();
    string GetPropertysStr();
}

public interface IStreamCrypto
{
    void Encrypt(Span<byte> _in, Span<byte> _out);
}

public delegate void SROptionsPropertyChanged(object sender, string propertyName);
