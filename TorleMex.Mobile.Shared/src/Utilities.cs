/*
 * Shared delegate types: handlers for signature and signature-bytes requests, async runners with
 * or without an input, and boolean tests on a plain value or a Returned wrapper.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;


namespace TorleMex.Mobile.Shared
{
    public delegate void SignatureBytesRequestHandler(object sender, SignatureBytesEventArgs args);

    public delegate void SignatureRequestHandler(object sender, SignatureEventArgs args);

	public delegate Task<TResult> DataRunner<TResult, TData>(TData data);
    public delegate Task<TResult> Runner<TResult>();
	public delegate Boolean Tester<T>(T value);

	public delegate Boolean VariedTester<T>(Returned<T> value);
}
