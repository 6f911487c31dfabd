/*
 * Serializable exception that carries a fixed message and holds no other state.
 */
using System;

[Serializable()]
public sealed class ConfigurationError : BaseException {
	public ConfigurationError() : base("Ou Exception") {}
}
