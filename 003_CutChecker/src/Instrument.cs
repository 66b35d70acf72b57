using UnityEngine;

/// <summary>
/// Инструмент из пакета моделей: название, описание, категория и габариты модели
/// </summary>
public class Instrument
{
    #region Fields
    private readonly string id;
    private readonly MutliLangText name;
    private readonly MutliLangText info;
    private readonly float x, y, z;
    #endregion
    #region Constructors
    public Instrument(string id, MutliLangText name, MutliLangText info, float x, float y, float z)
    {
        this.id = id;
        this.name = name;
        this.info = info;
        this.x = x;
        this.y = y;
        this.z = z;
    }
    #endregion
    #region Properties
    /// <summary>
    /// The id names the model, its picture and its buttons in the packages.
    /// </summary>
    public string Id { get => id; }
    public MutliLangText Name { get => name; }
    public MutliLangText Info { get => info; }
    /// <summary>
    /// The category, the name of the XML file the instrument came from.
    /// </summary>
    public string GroupName { get; set; }
    /// <summary>
    /// The largest of the model's extents.
    /// </summary>
    public float MaxDimension { get => Mathf.Max(x, Mathf.Max(y, z)); }
    #endregion
}
