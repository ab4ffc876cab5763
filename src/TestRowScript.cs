/*
 * Binds RowScript<T> to int so a row can hold a plain integer.
 */
using UnityEngine;

class TestRowScript : RowScript<int>
{

}
