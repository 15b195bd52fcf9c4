/// <summary>
/// A fighter on the battle table: a card or an army's hero
/// </summary>
public interface IUnit
{
	Army Army { get; set; }

	int ATK { get; }

	int HP { get; set; }

	bool HaveShield { get; }

	KGUI View { get; set; }

	void Destroy(Army enemy);
}
