/*
 * One magic production recipe as loaded from XML: reward, id, cost, duration, count.
 */
using System.Collections.Generic;

public class MagicProdEntry {

    public Resource reward;
    public string uniqueId;
    public List<Resource> cost;
    public int timeSec;
    public int count;

}
