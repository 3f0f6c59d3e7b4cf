/*
 * Try-parse shape: converts s under the given format, returning success and writing the value to
 * result.
 */
using System;

namespace PelsaVan.Text
{
	public delegate Boolean Parser<T>(String s, NumberFormat format, out T result);
}
