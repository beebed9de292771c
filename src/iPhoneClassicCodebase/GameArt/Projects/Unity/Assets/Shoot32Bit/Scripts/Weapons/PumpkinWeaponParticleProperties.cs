public class PumpkinWeaponParticleProperties {
	// the PumpKing's levels past the first (level 0 keeps the default trail)
	public enum WeaponLevel {
		FirstLevel = 1,
		SecondLevel
	}
}
