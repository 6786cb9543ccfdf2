// Stand-in for the page-curl book asset: Book holds the pages, AutoFlip turns one leaf at a time.
using System;
using UnityEngine;

public class Book : MonoBehaviour
{
    public int currentPage;
    public Sprite[] bookPages;
    public Sprite background;
}

public class AutoFlip : MonoBehaviour
{
    public Book ControledBook;
    public void FlipRightPage() => ControledBook.currentPage = Math.Min(ControledBook.currentPage + 2, ControledBook.bookPages.Length);
    public void FlipLeftPage() => ControledBook.currentPage = Math.Max(ControledBook.currentPage - 2, 0);
}
