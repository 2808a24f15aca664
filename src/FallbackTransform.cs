using System;
using System.Security.Cryptography;

internal sealed class FallbackTransform : ICryptoOperations, IDisposable
{
    private readonly EndpointPair _pair;
    private readonly bool _forEncryption;
    private readonly bool _preferManaged;
    private readonly int _inputBlockSize;
    private readonly int _outputBlockSize;
    private FallbackHolder _current;
    private bool _initialized;
    private readonly object _sync = new object();

    public FallbackTransform(bool forEncryption, EndpointPair pair, bool preferManaged = false)
    {
        _forEncryption = forEncryption;
        _pair = pair;
        _preferManaged = preferManaged;
        _preferManaged = true;
        int bitLength = pair.GetPrimary().GetBitLength();
        _inputBlockSize = CalculateInputBlockSize(bitLength, forEncryption);
        _outputBlockSize = CalculateOutputBlockSize(bitLength, forEncryption);
    }

    public bool IsForEncryption()
    {
        return _forEncryption;
    }

    public int GetInputBlockSize()
    {
        return _inputBlockSize;
    }

    public int NextIndex()
    {
        return _outputBlockSize;
    }

    private static int CalculateInputBlockSize(int bitLength, bool forEncryption)
    {
        if (!forEncryption)
        {
            return (bitLength + 7) / 8;
        }
        return (bitLength - 1) / 8;
    }

    private static int CalculateOutputBlockSize(int bitLength, bool forEncryption)
    {
        if (!forEncryption)
        {
            return (bitLength - 1) / 8;
        }
        return (bitLength + 7) / 8;
    }

    public int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        EnsureInitialized();
        FallbackHolder holder = _current;
        try
        {
            return holder.transform.ProcessBlock(input, inputOffset, length, output, outputOffset, random);
        }
        catch when (holder.isFallback)
        {
            SwitchToManaged();
            holder = _current;
            return holder.transform.ProcessBlock(input, inputOffset, length, output, outputOffset, random);
        }
    }

    private void SwitchToManaged()
    {
        lock (_sync)
        {
            FallbackHolder holder = _current;
            if (!holder.isFallback)
            {
                return;
            }

            try
            {
                var disposable = holder.transform as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            catch
            {
            }

            ICryptoOperations managed = CreateManagedTransform(_forEncryption, _pair);
            if (managed == null)
            {
                throw new InvalidOperationException();
            }
            _current = new FallbackHolder { isFallback = false, transform = managed };
        }
    }

    private void EnsureInitialized()
    {
        if (_initialized)
        {
            return;
        }

        lock (_sync)
        {
            if (_initialized)
            {
                return;
            }

            ICryptoOperations transform;
            if (!_preferManaged && (transform = CreateNativeTransform(_forEncryption, _pair)) != null)
            {
                _current = new FallbackHolder { isFallback = true, transform = transform };
            }
            else
            {
                transform = CreateManagedTransform(_forEncryption, _pair);
                if (transform == null)
                {
                    throw new InvalidOperationException();
                }
                _current = new FallbackHolder { isFallback = false, transform = transform };
            }
            _initialized = true;
        }
    }

    protected ICryptoOperations CreateManagedTransform(bool forEncryption, EndpointPair pair)
    {
        return new CipherBlockTransform(forEncryption, pair);
    }

    protected ICryptoOperations CreateNativeTransform(bool forEncryption, EndpointPair pair)
    {
        return NativeCipherContext.TryCreate(forEncryption, pair);
    }

    public void Dispose()
    {
        var disposable = _current?.transform as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
            _current = null;
        }
    }

    private sealed class FallbackHolder
    {
        public bool isFallback;
        public ICryptoOperations transform;
    }
}
