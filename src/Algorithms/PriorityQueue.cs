/*
 * Keeps a binary max-heap in a list, where the children of index i sit at 2i+1 and 2i+2. Push
 * appends and sifts the item up. Pop moves the last item to the root and sifts it down, so Top is
 * always at index 0.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 优先队列 (大顶堆, 同 C++ priority_queue): Top 为 CompareTo 最大的元素
/// </summary>
public class PriorityQueue<T> where T : IComparable<T>
{
    List<T> heap = new List<T>();

    public void Push(T item)
    {
        heap.Add(item);
        int child = heap.Count - 1;
        while (child > 0)
        {
            int parent = (child - 1) / 2;
            // An equal item stops here, so equal items keep no insertion order. Pushing 3, 7, 5
            // gives [3], then [7,3] after one swap, then [7,3,5].
            if (heap[child].CompareTo(heap[parent]) <= 0)
            {
                break;
            }
            swap(child, parent);
            child = parent;
        }
    }

    public T Top()
    {
        if (heap.Count == 0)
        {
            throw new InvalidOperationException("PriorityQueue is empty");
        }
        return heap[0];
    }

    public void Pop()
    {
        if (heap.Count == 0)
        {
            throw new InvalidOperationException("PriorityQueue is empty");
        }
        int last = heap.Count - 1;
        // Popping [7,3,5] puts 5 at the root and drops the last slot, giving [5,3]. Since 5 ≥ 3,
        // the sift-down stops at once.
        heap[0] = heap[last];
        heap.RemoveAt(last);

        int parent = 0;
        while (true)
        {
            int left = parent * 2 + 1;
            if (left >= heap.Count)
            {
                break;
            }
            int right = left + 1;
            // Taking the larger child keeps the parent ≥ both children after the swap.
            int bigger = (right < heap.Count && heap[right].CompareTo(heap[left]) > 0) ? right : left;
            if (heap[parent].CompareTo(heap[bigger]) >= 0)
            {
                break;
            }
            swap(parent, bigger);
            parent = bigger;
        }
    }

    public bool Empty()
    {
        return heap.Count == 0;
    }

    void swap(int a, int b)
    {
        T temp = heap[a];
        heap[a] = heap[b];
        heap[b] = temp;
    }
}
