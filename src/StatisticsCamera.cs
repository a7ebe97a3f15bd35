using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The camera that draws the statistics panel of the profile: one StatItem row per statistic of the
/// login's Statistics (name and value, every other row striped). Hidden until the profile shows it.
/// </summary>
public class StatisticsCamera : JellySingleton<StatisticsCamera, StatisticsCamera>
{
    #region Unity Editor Fields

    /// <summary>
    /// The row that is cloned for each statistic.
    /// </summary>
    public StatItem StatItemPrefab;

    /// <summary>
    /// Where the rows go.
    /// </summary>
    public Transform StatsContainer;

    /// <summary>
    /// Vertical distance between two rows.
    /// </summary>
    public float RowSpacing = 40f;
    #endregion

    #region Variables

    private readonly List<StatItem> _rows = new List<StatItem>();
    #endregion

    #region Public Properties

    public bool IsVisible
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// The statistics shown, as (name, value) in row order.
    /// </summary>
    public List<KeyValuePair<string, int>> ShownStatistics { get; private set; }
    #endregion

    #region Public Functions

    public override void Init()
    {
        ShownStatistics = new List<KeyValuePair<string, int>>();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the rows from the statistics; each public number of Statistics is one row, named
    /// after it ("SuccessfulAttacks" shows as "Successful Attacks").
    /// </summary>
    public void UpdateStatistics(Statistics statistics)
    {
        ShownStatistics = new List<KeyValuePair<string, int>>();
        if (statistics != null)
        {
            foreach (FieldInfo field in typeof(Statistics).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(statistics);
                if (value is int || value is long || value is short || value is byte)
                {
                    ShownStatistics.Add(new KeyValuePair<string, int>(ToDisplayName(field.Name), System.Convert.ToInt32(value)));
                }
            }
        }

        UpdateRows();
    }
    #endregion

    #region Private Functions

    private void UpdateRows()
    {
        if (StatItemPrefab == null)
        {
            return;
        }

        Transform container = StatsContainer != null ? StatsContainer : transform;
        for (int i = 0; i < ShownStatistics.Count; i++)
        {
            if (i >= _rows.Count)
            {
                StatItem row = (StatItem)Instantiate(StatItemPrefab);
                row.transform.parent = container;
                row.transform.localPosition = new Vector3(0, -RowSpacing * i, 0);
                _rows.Add(row);
            }

            _rows[i].gameObject.SetActive(true);
            _rows[i].Set(ShownStatistics[i].Key, ShownStatistics[i].Value, i % 2 == 1);
        }

        for (int i = ShownStatistics.Count; i < _rows.Count; i++)
        {
            _rows[i].gameObject.SetActive(false);
        }
    }

    private static string ToDisplayName(string fieldName)
    {
        var builder = new StringBuilder();
        for (int i = 0; i < fieldName.Length; i++)
        {
            if (i > 0 && char.IsUpper(fieldName[i]) && !char.IsUpper(fieldName[i - 1]))
            {
                builder.Append(' ');
            }
            builder.Append(fieldName[i]);
        }
        return builder.ToString();
    }
    #endregion
}
