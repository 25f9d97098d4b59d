/// <summary>
/// Lets an object write its state into a save document and read it back.
/// </summary>
public interface ISaveable
{
	void Save(SaveObject saveObject, SaveDocument document);
	void Load(SaveObject saveObject, SaveDocument document);
}
