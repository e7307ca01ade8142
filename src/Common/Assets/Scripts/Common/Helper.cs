/*
 * Static helpers for searching the scene hierarchy, making random choices and cleaning strings.
 * The two hierarchy searches walk Transform.parent links upward and return null when nothing
 * matches. GenerateRandomEnumValue and PickRandom draw indices through a Random.Next call that
 * takes the onlineSyncedRandom flag, and the weighted branch of PickRandom goes through
 * DiscreteNumberGenerator. SelectRandomElement instead uses a System.Random supplied by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Common.Assets.Scripts.Common
{
  public static class Helper
  {
    /// <summary>
    /// Checks only the ancestors, never theObject's own tag, and returns the nearest matching
    /// ancestor.
    /// </summary>
    public static GameObject FindParentWithTag(GameObject theObject, string tag)
    {
      Transform objectTransform = theObject.transform;

      while (objectTransform.parent != null)
      {
        // Go up the chain
        if (objectTransform.parent.tag == tag)
        {
          return objectTransform.parent.gameObject;
        }
        objectTransform = objectTransform.parent.transform;
      }
      return null;
    }

    /// <summary>
    /// Unlike FindParentWithTag, the search starts at theObject itself. The loop runs only while a
    /// parent exists, so the topmost transform in the chain is never checked.
    /// </summary>
    public static T FindFirstParentWithComponent<T>(GameObject theObject) where T : MonoBehaviour
    {
      Transform objectTransform = theObject.transform;

      while (objectTransform.parent != null)
      {
        T requiredComponent = objectTransform.GetComponent<T>();
        if (requiredComponent != null)
        {
          return requiredComponent;
        }
        objectTransform = objectTransform.parent.transform;
      }
      return null;
    }


    /// <summary>
    /// If the script runner is different from the client or server with a different OS, this function will
    /// also calculate x % count differently, the returned results may be different from different OS!
    /// </summary>

    public static T GenerateRandomEnumValue<T>(bool onlineSyncedRandom, HashSet<T> excludeValues = null) where T : struct, IConvertible
    {
      if (!typeof(T).IsEnum)
      {
        throw new ArgumentException("T must be an enumerated type");
      }
      // When excludeValues is non-empty, Except also removes duplicates, so enum members sharing a
      // numeric value count once. Without exclusions the duplicates stay and give that value more
      // weight.
      var possibleValues = Enum.GetValues(typeof(T)).Cast<T>().ToList();
      if (excludeValues != null && excludeValues.Count > 0)
      {
        possibleValues = possibleValues.Except(excludeValues).ToList();
      }


      var nonPredictableRandomIndex = Random.Next(0, possibleValues.Count, onlineSyncedRandom);
      return possibleValues[nonPredictableRandomIndex];
    }

    public static T PickRandom<T>(List<T> items, bool onlineSyncedRandom, List<int> weights = null )
    {
      if (items == null || items.Count == 0)
      {
        throw new Exception("items should not be null and must have at least one item!");
      }
      if (weights == null)
      {
        var randomIndex = Random.Next(0, items.Count, onlineSyncedRandom);
        return items[randomIndex];
      }
      // Weight i belongs to item i, and any weights beyond items.Count are ignored.
      if (weights.Count < items.Count)
      {
        throw new Exception("weight list should have more elements the item list!");
      }
      // Each item's index is registered with its weight, and the generated number is used directly
      // as the index into items.
      var randomGenerator = new DiscreteNumberGenerator();
      for (var i = 0; i < items.Count; i++)
      {
        randomGenerator.Add(weights[i], i);
      }
      var index = randomGenerator.GenerateNumber(onlineSyncedRandom);

      return items[Math.Min(items.Count, index)];
    }

    /// <summary>
    /// Picks one item with the given generator; the list must not be empty.
    /// </summary>
    public static T SelectRandomElement<T>(this IList<T> items, System.Random random)
    {
      if (items == null || items.Count == 0)
      {
        throw new Exception("items should not be null and must have at least one item!");
      }
      return items[random.Next(0, items.Count)];
    }

    /// <summary>
    /// char.IsWhiteSpace also removes tabs, line breaks and other Unicode spaces. A null input
    /// throws from Where.
    /// </summary>
    public static string RemoveAllWhiteSpace(string input)
    {
      return new string(input.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }
  }
}
