/*
 * Describes one news entry by type, actor, per-kind data, text and age, comparable for ordering.
 */
using System;

public interface INewsItem : IComparable<INewsItem>
{
	AttackNewsData AttackData{get;}
	SimplePlayer ByWhom {get; }
	StealNewsData StealData {get; }
	NewsType Type {get; }
	PromoNewsData PromoData {get; }
	string StringData { get; }
	int SecondsAgo { get; }
	new int CompareTo(INewsItem other);
}
