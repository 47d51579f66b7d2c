/*
 * Strategy for updating a resource label from one count to another.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public interface ILabelUpdateAnim
{
    void Run(ZUserResLabel owner, Text label, long from, long to);
}
