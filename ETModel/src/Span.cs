/*
 * A minimal Span<T> over an array slice, used by RC4.Encrypt. Its indexer returns a reference at
 * _start + index, so writes reach the array, and an index at or past Length throws
 * IndexOutOfRangeException. Arrays convert implicitly to a span over the whole array.
 */
using System;
using System.Runtime.CompilerServices;


public readonly ref struct Span<T>
{
    readonly T[] _array;
    readonly int _start;
    readonly int _length;

    [MethodImpl(MethodImplOptions.AggressiveInlining)] public Span(T[] array, int start, int length)
    {
        _array = array; 
        _start = start; 
        _length = length;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)] public Span(T[] array)
    {
        _array = array; 
        _start = 0; 
        _length = array.Length;
    }

    public ref T this[int index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get
        {
            if (index >= _length)
                throw new IndexOutOfRangeException($"index={index}" + $"  this._length={_length}");
            return ref _array[_start + index];
        }
    }
    public int Length => _length;

    public static implicit operator Span<T>(T[] array) => new Span<T>(array);
}
