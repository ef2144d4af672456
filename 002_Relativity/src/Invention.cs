/// <summary>
/// Plain data for one invention: its id, its prerequisite ids and their count, its names, its
/// description and its research time. The constructor fills in placeholders, with id -1 and a time
/// of 10000, which stay in place until callers set the properties.
/// </summary>
public class Invention
{
	public const int BUILD_ID_START = 1000; // invention ids are 0-19, build ids start at 1000
		
	protected int id;
	/// <summary>
	/// This stays null until it is assigned, so any code that reads prerequisites must check
	/// NumRequisites first.
	/// </summary>
	protected int[] preRequisiteIds;
	/// <summary>
	/// The count is stored apart from preRequisiteIds and is never checked against the array's
	/// length, so the two must be set together.
	/// </summary>
	protected int numRequisites;
	protected string name;
	protected string shortName;
	protected string description;
	protected float timeToInvent;
	
	public Invention()
	{
		id =  -1;
		numRequisites = 0;
		name = "name not set";
		shortName = "not set";
		description = "description not set";
		timeToInvent = 10000.0f; // long, but not as long as possible
	}
	
	public int Id
	{
		get { return id; }
		set { id = value; }
	}
	
	public float TimeToInvent
	{
		get { return timeToInvent; }
		set { timeToInvent = value; }
	}
	
	public int NumRequisites
	{
		get { return numRequisites; }
		set { numRequisites = value; }
	}
	
	public int[] PreRequisiteIds
	{
		get { return preRequisiteIds; }
		set { preRequisiteIds = value; }
	}
	
	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	public string ShortName
	{
		get { return shortName; }
		set { shortName = value; }
	}

	public string Description
	{
		get { return description; }
		set { description = value; }
	}
}
