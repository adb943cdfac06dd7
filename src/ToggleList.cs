/*
 * Builds maxCount toggle images, the first count of them false and the rest true.
 */
using System.Collections.Generic;

public class ToggleList : UIBuilder
{
    public void SetData(int count, int maxCount)
    {
        if (count < 0) return;
        if (maxCount < 0) return;
        if (count > maxCount)
        {
            count = maxCount;
        }
        var data = new List<bool>();
        // Example: count 2 and maxCount 4 give false, false, true, true; a count above maxCount is
        // cut to maxCount.
        for (var i = 0; i < maxCount; i++)
        {
            data.Add(i >= count);
        }
        container.ClearViewList();
        container.CreateViewList<ToggleImage, bool>(viewPrefab, data);
    }
}
