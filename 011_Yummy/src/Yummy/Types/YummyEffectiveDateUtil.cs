namespace Yummy.Types;

/// <summary>
/// Helpers for records that take effect on a date and stay valid until an explicit expiry date or
/// until the next record with the same identifier takes effect.
/// </summary>
public static class YummyEffectiveDateUtil
{
    // handles grouping and sorting
    public static IEnumerable<(T item, DateTime? expiryDate)> MatchExpiryDates<T>(
        IEnumerable<T> items,
        Func<T, DateTime> effectiveDateSelector,
        Func<T, IComparable> identifierSelector = null,
        Func<T, DateTime?> expiryDateSelector = null) // optional, if null uses next effective date
    {
        if (items == null) throw new ArgumentNullException(nameof(items));
        if (effectiveDateSelector == null) throw new ArgumentNullException(nameof(effectiveDateSelector));

        var result = new List<(T, DateTime?)>();

        // Any() enumerates the source once more. A lazy source is enumerated several times in this
        // method.
        if (!items.Any()) return result;

        // group by identifier, if identifierSelector is used
        if (identifierSelector != null)
        {
            // A null identifierSelector puts all items into one group. Grouping relies on the
            // IComparable keys' Equals and GetHashCode.
            var groups = items.GroupBy(identifierSelector)
                .Select(g => g.OrderBy(effectiveDateSelector).ToList()) // order by effective date
                .ToList();

            foreach (var group in groups)
            {
                for (var i = 0; i < group.Count; i++)
                {
                    var current = group[i];

                    // if an expiryDateSelector is provided, use it
                    var expiryDate = expiryDateSelector?.Invoke(current);

                    // if no expiryDate, use the next item's effective date
                    if (expiryDate.HasValue)
                    {
                        result.Add((current, expiryDate));
                    }
                    else if (i + 1 < group.Count)
                    {
                        result.Add((current, effectiveDateSelector(group[i + 1])));
                    }
                    else // no next effective date nor an expiry date
                    {
                        result.Add((current, (DateTime?)null));
                    }
                }
            }
        }
        else // no identifier selector: process all items as one group
        {
            var orderedItems = items.OrderBy(effectiveDateSelector).ToList();

            for (var i = 0; i < orderedItems.Count; i++)
            {
                var current = orderedItems[i];

                // if an expiryDateSelector is provided, use it
                var expiryDate = expiryDateSelector?.Invoke(current);

                // if no expiryDate, use the next item's effective date
                if (expiryDate.HasValue)
                {
                    result.Add((current, expiryDate));
                }
                else if (i + 1 < orderedItems.Count)
                {
                    result.Add((current, effectiveDateSelector(orderedItems[i + 1])));
                }
                else // no next effective date nor an expiry date
                {
                    result.Add((current, (DateTime?)null));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns at most one item per group: the item in force on asOfDate, where the effective date
    /// is inclusive and the expiry is exclusive. A group with nothing in force contributes nothing.
    /// </summary>
    public static IEnumerable<T> FindItemsEffectiveOnDate<T>(IEnumerable<T> items, DateTime asOfDate,
        Func<T, DateTime> effectiveDateSelector,
        Func<T, IComparable> identifierSelector = null,
        Func<T, DateTime?> expiryDateSelector = null)
    {
        if (items == null) throw new ArgumentNullException(nameof(items));
        if (effectiveDateSelector == null) throw new ArgumentNullException(nameof(effectiveDateSelector));

        // pre-filter: remove all items with an effective date after asOfDate
        var validItems = items.Where(item => effectiveDateSelector(item) <= asOfDate);

        var result = new List<T>();

        // group by identifier if identifierSelector is used
        if (identifierSelector != null)
        {
            var groups = validItems.GroupBy(identifierSelector)
                .Select(g => g.OrderBy(effectiveDateSelector).ToList()) // order by effective date
                .ToList();

            foreach (var group in groups)
            {
                for (var i = 0; i < group.Count; i++)
                {
                    var current = group[i];

                    // if an expiryDateSelector is provided, use it
                    var expiryDate = expiryDateSelector?.Invoke(current);

                    // check if asOfDate is within the current item's effective date
                    var hasExpiryDate = expiryDate.HasValue;
                    var hasNextEffectiveDate = i < group.Count - 1;

                    // An explicit expiry on asOfDate counts as expired, because the expiry day is
                    // exclusive.
                    if (hasExpiryDate && expiryDate <= asOfDate)
                        continue;

                    // With an explicit expiry, later items in the group are not checked. An
                    // earlier item that is still unexpired wins, even if a newer one has taken
                    // effect.
                    if (hasExpiryDate && expiryDate > asOfDate)
                    {
                        result.Add(current);
                        break; // we found the matching item, so skip to the next group
                    }

                    // Without an explicit expiry, the item is superseded once the next item's
                    // effective date is on or before asOfDate.
                    if (!hasExpiryDate && hasNextEffectiveDate && effectiveDateSelector(group[i + 1]) <= asOfDate)
                        continue;

                    result.Add(current);
                    break; // we found the matching item, so skip to the next group
                }
            }
        }
        else // no identifier selector: process all items in a single group
        {
            var orderedItems = validItems.OrderBy(effectiveDateSelector).ToList();

            for (var i = 0; i < orderedItems.Count; i++)
            {
                var current = orderedItems[i];

                // if an expiryDateSelector is provided, use it
                var expiryDate = expiryDateSelector?.Invoke(current);

                // check if asOfDate is within the current item's effective date
                var hasExpiryDate = expiryDate.HasValue;
                var hasNextEffectiveDate = i < orderedItems.Count - 1;

                if (hasExpiryDate && expiryDate <= asOfDate)
                    continue;

                if (hasExpiryDate && expiryDate > asOfDate)
                {
                    result.Add(current);
                    break; // we found the matching item, so stop processing
                }

                if (!hasExpiryDate && hasNextEffectiveDate && effectiveDateSelector(orderedItems[i + 1]) <= asOfDate)
                    continue;

                result.Add(current);
                break; // we found the matching item, so stop processing
            }
        }

        return result;
    }

    // Finds the latest items effective during or before the period start while filtering out items
    // that have expired before the period ends
    // the result can overlap with the period range, potentially by a week or two
    // Items are sorted by effective date
    public static IEnumerable<T> FindItemsActiveDuringPeriod<T>(IEnumerable<T> items, DateTime periodStart,
        DateTime periodEnd,
        Func<T, DateTime> effectiveDateSelector,
        Func<T, IComparable> identifierSelector = null,
        Func<T, DateTime?> expiryDateSelector = null)
    {
        if (items == null) throw new ArgumentNullException(nameof(items));
        if (effectiveDateSelector == null) throw new ArgumentNullException(nameof(effectiveDateSelector));

        // Step 1: Precompute auto-expiration dates (or return explicit expiry dates)
        var matchedItems = MatchExpiryDates(items, effectiveDateSelector, identifierSelector, expiryDateSelector);

        // Step 2: Filter items based on the period start and end
        var activeItems = matchedItems
            .Where(entry => effectiveDateSelector(entry.Item1) <= periodEnd) // Became effective on or before periodEnd
            .ToList();

        // Step 3: Exclude items that expired before or on periodStart
        var postExpiryFilteredItems = new List<T>();
        foreach (var (item, expiryDate) in activeItems)
        {
            // The end date is exclusive, so an item ending exactly on periodStart is not active in
            // the period.
            if (expiryDate.HasValue && expiryDate.Value <= periodStart)
            {
                continue; // Skip items that expired before or on periodStart
            }

            postExpiryFilteredItems.Add(item);
        }

        return postExpiryFilteredItems;
    }

    // finds the latest items effective either during or before the <since> date while filtering out items
    // that expire before the <since> date period. The result can overlap the start of the period
    // but the items themselves might not be effective on or at any date within the range
    // items are sorted by effective date.
    public static IEnumerable<T> FindItemsActiveSince<T>(
        IEnumerable<T> items,
        DateTime since,
        Func<T, DateTime> effectiveDateSelector,
        Func<T, IComparable> identifierSelector = null,
        Func<T, DateTime?> expiryDateSelector = null)
    {
        // use MatchExpiryDates to get pairs of (item, expiryDate)
        var matchedItems = MatchExpiryDates(items, effectiveDateSelector, identifierSelector, expiryDateSelector);

        // filter out items that have expired before the 'since' date
        var result = new List<T>();

        foreach (var (item, expiryDate) in matchedItems)
        {
            // The end date is exclusive here too. An item ending on since is left out, while items
            // taking effect after since are kept.
            if (expiryDate.HasValue && expiryDate.Value <= since)
            {
                continue; // skip items that expired before 'since'
            }

            result.Add(item); // include items that haven't expired before 'since'
        }

        return result;
    }
}
